using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Responsibilities:
// Adapt to new flow changes done in the Editor after savegame and session have been retrieved.

namespace Orwell.Saving
{
    [Serializable]
    public class SaveGameChanges : MonoBehaviour
    {


        /// <summary>
        /// Single instance that survives scene loads; a second copy destroys its own component in
        /// Awake.
        /// </summary>
        public static SaveGameChanges Instance;

        private void Awake()
        {
            if (Instance == null) {
                Instance = this;
                DontDestroyOnLoad(this);
            } else {
                Destroy(this);
            }
        }
        
        
        /// <summary>
        /// For one day, marks everything added after the save's version and unmarks what the save's
        /// version already held. Edges go first, then states; each step reads only flow data, so the
        /// order does not change the result.
        /// </summary>
        public void AssertSaveGameCompatibility(int flowIndex, int savegameVersion, SaveGame session)
        {
            PerformNewEdgesChanges(flowIndex, savegameVersion);
            PerformNewStatesChanges(flowIndex, savegameVersion, session);
        }

        private void PerformNewEdgesChanges(int flowIndex, int savegameVersion) {
            var states = FlowData.GetFlowStateCollectionObject(flowIndex);
            if (states != null) {
                // Applies every change set from the save's version up to the newest. For example,
                // version 2 with 4 change sets applies sets 2 and 3; a version at or above the
                // count applies nothing. The flag sits on the shared connection and outlives a
                // load, so the sets before the save's version are cleared of an earlier load's flag.
                for (int version = 0; version < states._flowChangesReferences.Count; ++version) {
                    if (version >= savegameVersion)
                        Debug.LogWarning("PerformNewEdgesChanges for one newer version for flow with index: " + version);
                    IgnoreConnectionWhenLoading(flowIndex, states._flowChangesReferences[version].EdgeChanges.AddedEdges, version >= savegameVersion);
                }
            }
        }
        
        private void PerformNewStatesChanges(int flowIndex, int savegameVersion, SaveGame session) {
            var states = FlowData.GetFlowStateCollectionObject(flowIndex);
            if (states != null) {
                for (int version = 0; version < states._flowChangesReferences.Count; ++version) {
                    for (int i = 0; i < states._flowChangesReferences[version].AddedStates.Length; ++i) {
                        StateReference stateReference = states._flowChangesReferences[version].AddedStates[i];
                        if (version >= savegameVersion)
                            Debug.LogWarning("PerformNewStateChanges for one newer version: " + stateReference.State._objectId + " for flow with index: " + version);
                        // States the save's version already held and states the player has already
                        // executed keep their normal loading order; only states added after it but
                        // never run are skipped. This flag sits on the shared flow state object, not
                        // on the save, so it is set anew for each load in the same run.
                        stateReference.State.IgnoreSaveGameLoadingOrder = version >= savegameVersion && !session.ExecutedStates.Contains(stateReference.StateID);
                    }
                }
            }
        }

        private void IgnoreConnectionWhenLoading(int flow, List<FlowEdge> added, bool ignore) {
            if (added == null) { 
                return;
            }
            for (int i = 0; i < added.Count; ++i) {
                var fe = added[i];
                // Edges that have no matching connection in the flow are passed over without any
                // message.
                var fsc = FlowData.GetFlowStateConnection(flow, fe.FromState, fe.ToState);
                if (fsc != null) {
                    if (ignore)
                        Debug.LogWarning("setting a connection to be ignored when loading: " + fsc);
                    fsc.IgnoreTraversalWhenLoading = ignore;
                }
            }
        }
    }
}
