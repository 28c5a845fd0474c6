using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Ends the game: the end sequence shows its websites as pages, then the credits run into the main
/// menu. Its conditions are met once the pages are done. Nothing runs while a save is replayed.
/// </summary>
[Serializable]
public class EndOfGameState : FlowState
{
	public List<string> _websites = new List<string>();

	public override bool WaitsForUserInteraction()
	{
		return false;
	}

	public override void Execute()
	{
		base.Execute();
		if (Orwell.Saving.SaveGameManager.Instance.UpdatingGameFromSaveGame)
		{
			return;
		}
		EndOfGameAnimation end = EndOfGameAnimation.Instance();
		foreach (string website in _websites)
		{
			end.AddWebsiteToSequence(website);
		}
		end.LaunchEndGameAnimation();
		end.StartCoroutine(LaunchCreditsAfterEndSequence(end));
	}

	IEnumerator LaunchCreditsAfterEndSequence(EndOfGameAnimation end)
	{
		while (!EndOfGameAnimation.EndSequenceDone)
		{
			yield return null;
		}
		end.LaunchCreditAnimation();
	}

	protected override bool EvaluateConditions()
	{
		return EndOfGameAnimation.EndSequenceDone;
	}
}
