using System;
using UnityEngine;

/// <summary>
/// Plain holder for one animator parameter's name, type code and boxed value.
/// </summary>
public class AnimatorSnapshot {

    public string ParameterName;
    // Value of byte represents a parameter type 
    public byte ParameterType;
    public System.Object ParameterValue;

}
