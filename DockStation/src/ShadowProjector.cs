using UnityEngine;

public partial class ShadowProjector : MonoBehaviour {
    Transform trm;
    // Height above the parent, taken from the local position at Awake
    float height;

    // Use this for initialization
    void Awake()
    {
        trm = transform;
        height = trm.localPosition.y;
    }
	
	// Update is called once per frame
	void Update ()
	{
        trm.position = trm.parent.position + Vector3.up * height;
        trm.eulerAngles = new Vector3(90, trm.parent.eulerAngles.y + 90,0);
	}
}
