using System;
using Orwell.Flow.Events;
using UnityEngine;

namespace Orwell.Applications
{
    /// <summary>
    /// Shows the commentaries, objective changes and connection messages of the CommentaryTool.
    /// </summary>
    public class CommentaryPresenter : MonoBehaviour
    {
        public bool IsModalWindowOpened { get { throw new NotImplementedException(); } }

        public void ShowModalUi(bool show)
        {
            throw new NotImplementedException();
        }

        public void HideNonModalItems()
        {
            throw new NotImplementedException();
        }

        public void CloseLog()
        {
            throw new NotImplementedException();
        }

        public void SetCommentModal(string text, string speakerName, string speakerId, string fileNumber)
        {
            throw new NotImplementedException();
        }

        public void SetCommentNotModal(string speakerId, string speakerName)
        {
            throw new NotImplementedException();
        }

        public void PrioritizeCommentInHeader(bool prioritize)
        {
            throw new NotImplementedException();
        }

        public void AddObjectiveInHeader(NewObjectiveState objective)
        {
            throw new NotImplementedException();
        }

        public void RemoveObjectiveFromHeader(NewObjectiveState objective)
        {
            throw new NotImplementedException();
        }

        public void ShowNewObjectiveModal(string text)
        {
            throw new NotImplementedException();
        }

        public void ShowSolvedObjectiveModal(string text)
        {
            throw new NotImplementedException();
        }

        public void ShowConnectionLostModal(string text)
        {
            throw new NotImplementedException();
        }

        public void ShowConnectionReestablishedModal(string text)
        {
            throw new NotImplementedException();
        }
    }
}
