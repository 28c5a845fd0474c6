using UnityEngine;
using UnityEngine.UI;

namespace Orwell.Applications
{
    /// <summary>
    /// The window of a data chunk: a header, a column per person with the chunk's updates as rows,
    /// buttons to ignore or restore the chunk, and footers telling of conflicts, all coloured by its scheme.
    /// </summary>
    public class ChunkWindow : MonoBehaviour
    {
        public enum ColorScheme
        {
            ProfileUpdate,
            ConflictingUpdate,
            DataSubmitted,
            DataDisabled,
            DataInvalid,
            DataExpired
        }

        public GameObject _headerAndFooterContainer;

        public void SetDataBackgroundColor(ColorScheme scheme)
        {
            throw new System.NotImplementedException();
        }

        public void SetArrowColor(ColorScheme scheme)
        {
            throw new System.NotImplementedException();
        }

        public void AddHeader(ColorScheme scheme)
        {
            throw new System.NotImplementedException();
        }

        public void AddTargetPersonDataColumn(ColorScheme scheme)
        {
            throw new System.NotImplementedException();
        }

        public void AddSidePersonDataColumn(ColorScheme scheme)
        {
            throw new System.NotImplementedException();
        }

        public void AddPortraitAndNameRow(ColorScheme scheme, string personId, string name)
        {
            throw new System.NotImplementedException();
        }

        public void AddSidePersonNameRow(ColorScheme scheme, string personId, string name)
        {
            throw new System.NotImplementedException();
        }

        public void AddDataRow(ColorScheme scheme, Person.BaseData field, string text)
        {
            throw new System.NotImplementedException();
        }

        public void AddDisableButton(DataChunk chunk, ColorScheme scheme)
        {
            throw new System.NotImplementedException();
        }

        public void AddEnableButton(DataChunk chunk)
        {
            throw new System.NotImplementedException();
        }

        public void AddMorePreciseDataFooter()
        {
            throw new System.NotImplementedException();
        }

        public void AddConflictFooter(string documentName, string linkId, DataChunk conflictChunk)
        {
            throw new System.NotImplementedException();
        }

        public void AddFormerConflictSolvedFooter(string documentName, string linkId, DataChunk conflictChunk)
        {
            throw new System.NotImplementedException();
        }

        public void AddUnknownConflictFooter(int count)
        {
            throw new System.NotImplementedException();
        }

        public void AddUnknownConflictFooterAlreadySolved(int count)
        {
            throw new System.NotImplementedException();
        }

        public void AdjustLayoutToWindowWidth()
        {
            throw new System.NotImplementedException();
        }

        public void FlipArrowToBottom()
        {
            throw new System.NotImplementedException();
        }

        public void SetChunkWindowHoverBounds(Vector2[] bounds)
        {
            throw new System.NotImplementedException();
        }
    }
}
