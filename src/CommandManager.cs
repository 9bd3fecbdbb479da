using UnityEngine;

/// <summary>Carries out the commands sent to the battle's objects.</summary>
public class CommandManager : MonoBehaviour
{
	public static CommandManager Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Sends the command to the object of targetId (one of InputManager's clients), carried out as
	/// its state says. Every level here is played on this device alone, so local or not it stays here.
	/// </summary>
	public void Send(EWCommand.CMD cmd, int param, EW_PARAM_TYPE paramType, int targetId, EWCommand.STATE state, bool isLocal)
	{
		EWCommand command = new EWCommand();
		command._cmd = cmd;
		command._param = param;
		command._paramType = paramType;
		command._targetId = targetId;
		command._state = state;
		Execute(command);
	}

	private static void Execute(EWCommand command)
	{
		EWObject target = InputManager.Instance == null ? null : InputManager.Instance.GetClient(command._targetId);
		if (target == null)
		{
			return;
		}
		switch (command._cmd)
		{
			case EWCommand.CMD.INPUT_KEY_RELEASE:
				target.InputKeys = command._param == 0 ? 0 : target.InputKeys & ~command._param;
				break;
		}
	}
}
