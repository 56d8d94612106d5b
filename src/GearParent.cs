using UnityEngine;

public class GearParent : MonoBehaviour {

    public int id;

    public string gearType { get; protected set; }

	// Use this for initialization
	void Start () {
        // Set only in Start, so gearType is null before the object's first frame.
        gearType = "GearParent";
	}
}
