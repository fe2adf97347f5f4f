/*
 * Carries a set of visible panel names as event data; handlers can add and remove names, list them
 * as an array and test membership. A null or empty name never counts as a member.
 */
using CSharpUtilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WPFCustomControls
{
    public class PanelConfigurationEventArgs : EventArgs
    {
        Set<string> mVisiblePanelSet = new Set<string>();

        public void AddVisiblePanel(string aPanelName)
        {
            mVisiblePanelSet.Add(aPanelName);
        }

        public void RemoveVisiblePanel(string aPanelName)
        {
            mVisiblePanelSet.Remove(aPanelName);
        }

        public string[] GetVisiblePanelSet()
        {
            return mVisiblePanelSet.ToArray();
        }

        public bool BelongsToVisiblePanelSet(string aPanelName)
        {
            // A null or empty name returns false before the set is consulted.
            return !string.IsNullOrEmpty(aPanelName) && mVisiblePanelSet.Contains(aPanelName);
        }
    }
}
