/*
 * Declares the types for saving and loading a game state by player id and slot: numbered error
 * codes, a callback that receives an OperationResult holding an error and a remote GameState, and
 * coroutine entry points for save and load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gstoolkit : MonoBehaviour {
	
	public enum Error : int
    {
        Conflict = 0,
        NetworkError = 1,
        ServerError = 2,
        ExceedMaxSize = 3,
		Other = 4
    }
	
	public delegate void Callback(OperationResult operationResult);

	public class OperationResult
	{
		private Error error;
		private GameState remoteGameState;
	}
	
	public class GameState
	{
	}
	
	public class GameStateDiff
	{
	}
	
	public IEnumerator SaveGameState(string playerId, int slotNumber, GameState state, Callback callback)
	{
		yield break;
	}
	
	public IEnumerator LoadGameState(string playerId, int slotNumber, Callback callback)
	{
		yield break;
	}
	
	public GameStateDiff GetRemoteDifferences(GameState oldState, GameState newState)
	{
		return null;
	}
}
