/*
 * Holds one puzzle's pieces, scatter points, time limit and bonus counts, driven by GameCtrl
 * through coroutines started by name. Start copies the arrays into lists that Disperse consumes by
 * removal. StartRound then tags the pieces draggable, and MoveToBasePos sends them home on
 * failure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzleCtrl : MonoBehaviour
{
    public int[] bonusSum;

    public PartCtrl[] partScr;
    public Transform[] points;

    public float timeLimit = 1;
    public float partsSpeed = 20;

    ArrayList part = new ArrayList();
    ArrayList point = new ArrayList();
    

    IEnumerator Start() {
        
        foreach (var tmp in partScr)
        {
            part.Add(tmp);
        }

        foreach (var tmp in points)
        {
            point.Add(tmp);
        }

        yield return null;
    }

    /// <summary>
    /// Pairs each piece with a distinct random point, removing both from the lists, so points needs
    /// at least as many entries as partScr. Once the lists are emptied, later calls do nothing.
    /// </summary>
    IEnumerator Disperse()
    {
        while (part.Count > 0)
        {
            int tempPartInd = (int) Random.Range(0.0f, part.Count);
            int tempPointInd = (int) Random.Range(0.0f, point.Count);

            PartCtrl tempPartScr = part[tempPartInd] as PartCtrl;
            Transform tempPoint = point[tempPointInd] as Transform;

            tempPartScr.trgPos = tempPoint.position;
            tempPartScr.movSpd = partsSpeed;

            part.RemoveAt(tempPartInd);
            point.RemoveAt(tempPointInd);
        }

        yield return null;
    }

    IEnumerator StartRound()
    {

        // TouchCtrl only grabs and HelpViewer only hints at colliders tagged "Part".
        foreach (var tmp in partScr)
        {
            tmp.tag = "Part";
        }

        yield return null;
    }

    IEnumerator MoveToBasePos()
    {
        foreach (var tmp in partScr)
        {
            tmp.state = "Base";
            // "Fixed" excludes the pieces from grabbing and hints while they return.
            tmp.tag = "Fixed";
        }

        yield return null;
    }
}
