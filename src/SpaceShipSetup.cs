/*
 * Holds the space ship's controller as one serializable inspector field.
 */
using System;
using UnityEngine;


[Serializable]
public class SpaceShipSetup
{
    public SpaceShipController space_ship_controller;
}
