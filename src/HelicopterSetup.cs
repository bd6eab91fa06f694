/*
 * Holds the helicopter's controller as one serializable inspector field.
 */
using System;
using UnityEngine;

[Serializable]
public class HelicopterSetup
{
    public HelicopterController helicopter_controller;
}
