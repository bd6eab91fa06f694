/*
 * String constants naming room settings: map, game mode, password, and the maximum and current
 * counts of props and vehicles.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class PropiertiesKeys
{
    public const string MapKey = "Map";
    public const string GameMode = "GameMode";
	public const string Password = "Password";
	public const string MaxPropsKey = "MaxProps";
	public const string PropsCountKey = "PropsCount";
    public const string MaxVehiclesKey = "MaxVehicles";
    public const string VehiclesCountKey = "VehiclesCount";
}
