/*
 * Carries the flag that makes the sign panel hide its close button.
 */
using UnityEngine;

public class SignParam {
    public bool isAuto;

    void Start()
    {

    }
    
    void Update()
    {

    }
}
