/*
 * Stacks delivered treasure at a collection point. Start maps this point's tag to a treasure type.
 * Each object entering the trigger with tag "Picked-" plus that type is moved under this point,
 * shrunk, placed at the next free slot of a local grid, and counted.
 */
using UnityEngine;

public class zoneCollectors : MonoBehaviour
{

    // local variable to set scale for instantiating new targets
    private float xLim1;
    private float xLim2;
    private float yLim1;
    private float yLim2;
    private float zLim1;
    private float zLim2;
    private float xCnt;
    private float yCnt;
    private float zCnt;
    private float xInterval;
    private float yInterval;
    private float zInterval;
    Vector3 scaleVector;

    string thisCollectionType;

	public int targetsCollected;

	void Start ()
    {
        // initalize local value setting the scale for the targets
        xLim1 = zLim1 = xCnt = zCnt = -0.2f;
        xLim2 = zLim2 = 0.2f;
        yLim1 = yCnt = 600.0f;
        targetsCollected = 0;
        xInterval = zInterval = 0.05f;
        yInterval = 2000.0f;

        scaleVector = new Vector3(0.02f, 0.02f, 0.02f);

        // If the tag matches none of the four, thisCollectionType stays null, and the
        // concatenation in OnTriggerEnter then compares against plain "Picked-".
        if (this.tag == "CollectionPointOuter1")
        {
            thisCollectionType = "Treasure-1";
        }
        else if (this.tag == "CollectionPointOuter2")
        {
            thisCollectionType = "Treasure-2";
        }
        else if (this.tag == "CollectionPointOuter3")
        {
            thisCollectionType = "Treasure-3";
        }
        else if (this.tag == "CollectionPointOuter4")
        {
            thisCollectionType = "Treasure-4";
        }

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Picked-" +thisCollectionType)
        {
            // Passing false keeps the object's local values instead of its world pose, so the
            // scale and position set next are relative to this point.
            other.gameObject.transform.SetParent(gameObject.transform, false);
            other.gameObject.transform.localScale = scaleVector;

            other.gameObject.transform.localPosition = new Vector3(xCnt, yCnt, zCnt);

            // x steps by 0.05 until it passes 0.2, then resets to -0.2 while z steps by 0.05. Once
            // z passes 0.2 it also resets and y rises by 2000, so objects fill rows, then a layer,
            // then stack upward.
            xCnt += xInterval;
            if (xCnt > xLim2)
            {
                zCnt += zInterval;
                if (zCnt > zLim2)
                {
                    zCnt = zLim1;
                    yCnt += yInterval;
                }
                xCnt = xLim1;
            }

            targetsCollected++;
        }
    }

}
