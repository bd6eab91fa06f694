/*
 * Groups the aeroplane's controller, two-axis user input and networked audio components into one
 * serializable inspector field.
 */
using System;
using UnityEngine;
using UnityStandardAssets.Vehicles.Aeroplane;

[Serializable]
public class AeroplaneSetup
{
    public AeroplaneController aeroplane_controller;
    public AeroplaneUserControl2Axis aeroplane_user_control;
    public AeroplaneAudioNetwork aeroplane_audio;
}
