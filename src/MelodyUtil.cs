/*
 * Builds and reads melodies for play: random ones, a default one for the current mood, and the
 * pitch of a single note. The mood-based methods ask GameState for the current mood level on each
 * call, so their results follow mood changes.
 */
using System.Collections.Generic;
using UnityEngine;

class MelodyUtil
{
    public static MelodyDefinition.Melody ChooseMelody(int length)
    {
        MelodyDefinition.Melody melody = new MelodyDefinition.Melody();
        for (int i = 0; i < length; ++i)
        {
            MelodyDefinition.Note note = new MelodyDefinition.Note();
            // Random.Range with int bounds excludes the maximum, so notes run from 1 to 7.
            note.note = Random.Range(1, 8);
            note.volume = 1.0f;
            // Values 0 to 14 weight the silence after each note: 8 in 15 give none, 4 in 15 give
            // 0.125, 2 in 15 give 0.25 and 1 in 15 gives 0.5.
            int randomValue = Random.Range(0, 15);
            switch (randomValue)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                    note.silence = 0.0f;
                    break;
                case 8:
                case 9:
                case 10:
                case 11:
                    note.silence = 0.125f;
                    break;
                case 12:
                case 13:
                    note.silence = 0.25f;
                    break;
                case 14:
                    note.silence = 0.5f;
                    break;
            }
            melody.notes.Add(note);
        }

        return melody;
    }

    public static int ChooseMelodySuccessNote()
    {
        SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();

        // Any unlisted level returns 0, the same as very good mood.
        switch (moodLevel)
        {
            case SelfCareState.MoodLevel.VeryGoodMood:
                return 0;
            case SelfCareState.MoodLevel.GoodMood:
                return 8;
            case SelfCareState.MoodLevel.NeutralMood:
                return 5;
            case SelfCareState.MoodLevel.BadMood:
                return 3;
            case SelfCareState.MoodLevel.VeryBadMood:
                return 6;
            default:
                return 0;
        }
    }

    public static MelodyDefinition.Melody GetDefaultMelody(int length)
    {
        SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
        List<MelodyDefinition.Melody> melodyList = DefinitionManager.Instance.melodyDefinition.defaultMelodies.GetMelodies(moodLevel);
        // length must be at least 1 and no more than the list's count; a length of 3 returns the
        // third entry, at index 2.
        return melodyList[length - 1];
    }

    public static float CalculatePitchInMelody(MelodyDefinition.Melody melody, int index, int adjustNote)
    {
        int note = CalculateNoteInMelody(melody, index);
        
        return AudioUtil.CalculatePitchFromNote(note, adjustNote);
    }

    public static int CalculateNoteInMelody(MelodyDefinition.Melody melody, int index)
    {
        // index must be within the melody's notes.
        int note = melody.notes[index].note;

        return note;
    }
}
