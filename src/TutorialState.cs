/*
 * Keeps the saved list of tutorial IDs already completed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class TutorialState : SelfCareVersionedData
{
    public List<string> tutorialsDone = new List<string>();

    public TutorialState()
    {

    }
    
    public override uint GetCurrentVersion()
    {
        return 1;
    }
    
    public void ResetTutorials()
    {
        tutorialsDone.Clear();
    }
   
    /// <summary>
    /// Ignores null or empty IDs. An ID is added, and its analytics event sent, only the first
    /// time, so repeat calls do nothing.
    /// </summary>
    public void AddToDoneList( string tutorialId )
    {
        if ( string.IsNullOrEmpty(tutorialId) )
        {
            return;
        }
        
        // Avoid duplicates
        if ( tutorialsDone.Contains(tutorialId) == false )
        {
            tutorialsDone.Add(tutorialId);
            
            SelfCareAnalytics.TutorialDone(tutorialId);
        }
    }
}
