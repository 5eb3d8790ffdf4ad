/*
 * Exposes the inherited protected maximum time as a read-write property.
 */
using UnityEngine;

public class DemoChildClass : FillBar
{
    public Game_1_Demo.BindingDatasGame1 controller;

    void Start()
    {
    }

    public float TimeMax
    {
        set { timeMax = value; }
        get { return timeMax; }
    }
}
