using UnityEngine;

public class BlockUpdate : MonoBehaviour
{
	void Awake ()
	{
		transform.parent = GameObject.Find ("/player_group").transform;
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
