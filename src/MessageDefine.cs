/*
 * Holds method names used as messages between objects. Parachute passes OnLandedFromAirMessage to
 * SendMessage, which calls the method of that name on the receiver's components, so each string
 * must match a receiver method name exactly.
 */
using UnityEngine;

public class MessageDefine : MonoBehaviour 
{
	[HideInInspector]
	public static string OnGameStartedMessage = "OnGameStartedMessage";
	public static string OnGameMayEndMessage = "OnGameMayEndMessage";
	public static string OnGameEndMessage = "OnGameEndMessage";
    public static string OnGameResetMessage = "OnGameResetMessage";

	// for player
	public static string OnPlayerDeadMessage = "OnPlayerDeadMessage";
	
	/// <summary>
	/// Enter/exit and start/end names come in matching pairs.
	/// </summary>
	public static string OnEnterShootingAreaMessage = "OnEnterShootingAreaMessage";
	public static string OnExitShootingAreaMessage = "OnExitShootingAreaMessage";
	
	public static string OnStartShootingSessionMessage = "OnStartShootingSessionMessage";
	public static string OnEndShootingSessionMessage = "OnEndShootingSessionMessage";
	
	public static string OnMachineDeadMessage = "OnMachineDeadMessage";

	// parachute
	public static string OnLandedFromAirMessage = "OnLandedFromAirMessage";
	public static string OnPlayerRevivedMessage = "OnPlayerRevivedMessage";
}
