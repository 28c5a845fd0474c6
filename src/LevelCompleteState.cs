using System;
using Orwell.Applications;

/// <summary>
/// Ends the day: offers the logout and waits until the debriefing is opened. A fast-forwarded flow
/// that does not stop at its end offers no logout and goes on to the next day by itself.
/// </summary>
[Serializable]
public class LevelCompleteState : FlowState
{
	private bool _debriefingOpened;

	public bool DebriefingOpened { get { return _debriefingOpened; } set { _debriefingOpened = value; } }

	public override bool WaitsForUserInteraction()
	{
		return true;
	}

	public override void OnEnable()
	{
		base.OnEnable();
		_debriefingOpened = false;
	}

	public override void Execute()
	{
		base.Execute();
		ApplicationManager.LogoutTool.ShowGameUILogout(this);
		if (ContinuesByItself() && !Orwell.Saving.SaveGameManager.Instance.UpdatingGameFromSaveGame)
		{
			ApplicationManager.LogoutTool.StartOverlayTransitionToNextDay(true);
		}
	}

	protected override bool EvaluateConditions()
	{
		return _debriefingOpened || ContinuesByItself();
	}

	bool ContinuesByItself()
	{
		FlowFSMController controller = FlowFSMController.GetInstance();
		FlowData.FlowOptions options = controller.GetCurrentFlowOptions();
		return options._fastForwardMode && !options._stopAtFlowEnd && !controller.CurrentFlowIsLastinSequence();
	}
}
