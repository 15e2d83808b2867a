/*
 * Turns mouse input into raycasts 3 units along +z. A press on a "Button" or "Bonus" collider
 * starts its ButtonCtrl's OnButtonDown, and a press on a "Part" picks that piece up if none is
 * held. The held piece eases toward the cursor. On release, a ray from the piece decides the
 * outcome, sent to GameCtrl.GameSoundPlay as a Vector3 whose z is 1, 2 or 3.
 */
using UnityEngine;

public class TouchCtrl : MonoBehaviour
{
    public GameCtrl gameScr;

    Camera kamera;
    GameObject partObj;
    PartCtrl partScr;

    Vector3 touchPos;
    Vector3 newPos;

    public float dragSpeed = 20;
    
    void Start () {
        kamera = GetComponent<Camera>();
    }
	
	// Update is called once per frame
	void Update () {

        // Holding a piece counts as activity and keeps the hint countdown at 0.
        if (partScr)
        {
            gameScr.curTime = 0;
        }

        if (Input.GetMouseButtonDown(0))
        {
            touchPos = kamera.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(touchPos, Vector3.forward, out hit, 3.0f))
            {
                if (hit.collider.tag == "Button" || hit.collider.tag == "Bonus")
                {
                    hit.collider.GetComponent<ButtonCtrl>().StartCoroutine("OnButtonDown");
                }
                else if (hit.collider.tag == "Part" && !partScr)
                {
                    partScr = hit.collider.GetComponent<PartCtrl>();
                    // Local z -0.1 keeps the held piece in front, and "Selected" stops PartCtrl's
                    // easing so only the drag moves it.
                    partScr.transform.localPosition = new Vector3(partScr.transform.localPosition.x, partScr.transform.localPosition.y, -0.1f);
                    partScr.state = "Selected";
                }
            }
        }

        if (Input.GetMouseButton(0) && partScr)
        {
            touchPos = kamera.ScreenToWorldPoint(Input.mousePosition);
            newPos = new Vector3(touchPos.x, touchPos.y, partScr.transform.position.z);
            partScr.transform.position = Vector3.Lerp(partScr.transform.position, newPos, Time.deltaTime * dragSpeed);
        }

        if (Input.GetMouseButtonUp(0) && partScr)
        {
            RaycastHit hit;

            if (Physics.Raycast(partScr.transform.position, Vector3.forward, out hit, 3.0f))
            {
                if (hit.collider.tag == "Sector")
                {
                    // A piece matches the sector sharing its GameObject name. It then settles on
                    // that sector and, tagged "Fixed", can't be picked again.
                    if (partScr.name == hit.collider.gameObject.name)
                    {
                        gameScr.StartCoroutine("GameSoundPlay", new Vector3(newPos.x, newPos.y, 1f));
                        partScr.transform.localPosition = new Vector3(partScr.transform.localPosition.x, partScr.transform.localPosition.y, 0);
                        partScr.finPos = new Vector3(hit.transform.position.x, hit.transform.position.y, partScr.transform.position.z);
                        partScr.state = "Hit";
                        partScr.tag = "Fixed";
                    }
                    else
                    {
                        // Wrong sector or empty drop: the state returns to "Free", so the piece
                        // eases back to its scatter point.
                        gameScr.StartCoroutine("GameSoundPlay", new Vector3(newPos.x, newPos.y, 2f));
                        partScr.state = "Free";
                    }
                }
                else
                {
                    gameScr.StartCoroutine("GameSoundPlay", new Vector3(newPos.x, newPos.y, 3f));
                    partScr.state = "Free";
                }
            }
            else
            {
                gameScr.StartCoroutine("GameSoundPlay", new Vector3(newPos.x, newPos.y, 3f));
                partScr.state = "Free";
            }
            
            // Released; the next press may pick up another piece.
            partScr = null;
        }
	}
}
