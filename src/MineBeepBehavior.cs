/*
 * Each frame, sets this object's AudioSource volume from its distance to the GameManager player:
 * full volume under 15 units, 0.25 under 25, and silent beyond that.
 */
using UnityEngine;

public class MineBeepBehavior : MonoBehaviour {

    // Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
        MineBeep();
	}

    public void MineBeep()
    {
        float distance = Vector3.Distance(transform.position, GameManager.instance.fpsPlayer.transform.position);

        if (distance <= 5f)
            GetComponent<AudioSource>().volume = 1;
        else if (distance < 15)
            GetComponent<AudioSource>().volume = 1f;
        else if (distance < 25)
            GetComponent<AudioSource>().volume = 0.25f;
        else
            GetComponent<AudioSource>().volume = 0;
    }
}
