/*
 * Moves one puzzle piece each frame by easing toward a target picked by its state: "Free" goes to
 * trgPos (its scatter point), "Hit" to finPos (its matched sector) and "Base" to its spawn
 * position. "Selected" is left to TouchCtrl. movSpd stays 0 until Disperse sets it, so pieces hold
 * still before the scatter.
 */
using UnityEngine;

public class PartCtrl : MonoBehaviour {

    [HideInInspector]
    public float movSpd = 0;
    [HideInInspector]
    public Vector3 trgPos;
    [HideInInspector]
    public Vector3 finPos;
    [HideInInspector]
    public string state;

    Vector3 basePos;

    void Start() {
        // The spawn position is captured once, so MoveToBasePos returns the piece here.
        basePos = transform.position;
        trgPos = transform.position;
        state = "Free";
    }

    void Update() {
        if (state == "Free")
        {
            transform.position = Vector3.Lerp(transform.position, trgPos, Time.deltaTime * movSpd);
        }
        else if (state == "Hit")
        {
            transform.position = Vector3.Lerp(transform.position, finPos, Time.deltaTime * movSpd);
        }
        else if (state == "Base")
        {
            transform.position = Vector3.Lerp(transform.position, basePos, Time.deltaTime * movSpd);
        }
    }
}
