/*
 * Tutorial holds serialised data for one tutorial: its ID, gating conditions, texts and share
 * settings. TutorialUtil checks the conditions against an optional mini-game, and all of them must
 * pass. It also tests whether a tutorial already appears in a list, matching by ID or, when the ID
 * is empty, by the first text.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Tutorial
{
    public string tutorialID = string.Empty;
    public List<TutorialCondition> tutorialConditions = new List<TutorialCondition>();

    public List<TutorialText> tutorialTexts = new List<TutorialText>();
    public bool playAlways;
    
    public bool shareable;
    public ImageShareController.ImageShare shareType;
    public string shareTitle = string.Empty;
    public string shareDescription = string.Empty;
}

public class TutorialUtil
{
    public static bool CheckConditions(Tutorial tutorial, SelfCareMiniGame scmg)
    {
        // An empty condition list passes, and the first failing condition ends the check.
        for (int i = 0; i < tutorial.tutorialConditions.Count; i++)
        {
            if (!CheckCondition(tutorial.tutorialConditions[i], tutorial, scmg))
            {
                return false;
            }
        }

        return true;
    }

    public static bool CheckCondition(TutorialCondition condition, Tutorial tutorial, SelfCareMiniGame scmg)
    {
        bool checkResult = false;

        switch (condition)
        {
            // OnlyIfMiniGameTutorialNeeded fails without a mini-game and otherwise follows that game's
            // _tutorialNeeded flag.
            case TutorialCondition.OnlyIfMiniGameTutorialNeeded:
                if (scmg == null)
                {
                    checkResult = false;
                }
                else
                {
                    checkResult = scmg._tutorialNeeded;
                };
                break;
            // Every condition without its own case passes unconditionally.
            default:
                checkResult = true;
                break;
        }

        return checkResult;
    }

    public static bool ContainsMatchingTutorial(List<Tutorial> tutorials, Tutorial tutorial)
    {
        // A tutorial without an ID is matched by the hash code of its first text. This tutorial
        // and every listed one therefore need at least one text.
        if (tutorial.tutorialID == string.Empty)
        {
            foreach(var t in tutorials)
            {
                if (t.tutorialTexts[0].GetHashCode() == tutorial.tutorialTexts[0].GetHashCode())
                {
                    return true;
                }
            }
            return false;
        }

        foreach (var t in tutorials)
        {
            if (t.tutorialID == tutorial.tutorialID)
            {
                return true;
            }
        }
        return false;
    }

    public static bool ContainsMatchingTutorial(List<string> tutorialIDs, Tutorial tutorial)
    {
        foreach (var t in tutorialIDs)
        {
            // Matches when the hash code of any stored ID equals that of the tutorial's ID; an
            // empty list returns false.
            if (t.GetHashCode() == tutorial.tutorialID.GetHashCode())
            {
                return true;
            }
        }
        return false;
    }
}
