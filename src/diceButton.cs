using UnityEngine;
using System;

[Serializable]
public class diceButton : MonoBehaviour
{
    public virtual void Start()
    {
        // A fixed torque so the buttons always start turning the same way.
        GetComponent<Rigidbody>().AddTorque(new Vector3(20, 25, 30)); //add initial rotation to draw attention to the buttons
    }

    public virtual void Update()
    {
    }
}
