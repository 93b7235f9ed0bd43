/*
 * In edit mode only, and only while organise is set, each Update switches off an older child
 * screen once another active child screen on the same layer appears. Child ScreenBase components
 * on active GameObjects are matched by layer against the screens remembered in activeScreens. A
 * newly active screen on a remembered layer deactivates the remembered one and takes its place.
 * Destroyed or inactive entries are then dropped, so the list follows what the hierarchy shows.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolreVio.ScreenControl
{
    [ExecuteInEditMode]
    public class ScreenEditorOrganisor : MonoBehaviour
    {
        public bool organise;

        /// <summary>
        /// Screens last seen active, one slot per layer; created on the first organising Update.
        /// </summary>
        protected List<ScreenBase> activeScreens;

        //Monobehaviour
        private void Update (){
            if (!Application.isPlaying && organise){
                if (activeScreens == null){
                    activeScreens = new List<ScreenBase>();
                }

                //Get new active screens
                ScreenBase[] newActiveScreens = gameObject.GetComponentsInChildren<ScreenBase>();

                for (int i=0; i<newActiveScreens.Length; ++i){
                    if (newActiveScreens[i] != null && newActiveScreens[i].gameObject.activeSelf){
                        bool layerTaken = false;
                        for (int j=0; j<activeScreens.Count; ++j){
                            // Replacing in place keeps this layer's slot, while the screen that
                            // held it is switched off in the hierarchy.
                            if (activeScreens[j] != null && activeScreens[j] != newActiveScreens[i] && activeScreens[j].layer == newActiveScreens[i].layer){
                                activeScreens[j].gameObject.SetActive(false);
                                activeScreens[j] = newActiveScreens[i];
                                layerTaken = true;
                                break;
                            }
                        }
                        if (!layerTaken){
                            activeScreens.Add(newActiveScreens[i]);
                        }
                    }
                }
                for (int j=0; j<activeScreens.Count; ++j){
                    if (activeScreens[j] == null || !activeScreens[j].gameObject.activeSelf){
                        // Stepping the index back after RemoveAt keeps the next entry from being
                        // skipped.
                        activeScreens.RemoveAt(j);
                        --j;
                    }
                }
            }
        }
    }
}
