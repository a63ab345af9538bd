/*
 * Forwards a child part's collision enter and stay events to the Planks given in Init.
 */
using UnityEngine;

public class PlanksItem : MonoBehaviour
{

    private Planks planks;
    public void Init(Planks planks)
    {
        this.planks = planks;
    }

    void OnCollisionEnter(Collision collision)
    {
        planks.OnCollisionEnter(collision);
    }

    void OnCollisionStay(Collision collision)
    {
        planks.OnCollisionStay(collision);
    }
}
