/*
 * Loads the default melodies for each mood level from a text config and serves them by mood.
 * Initialize calls ParseMelodyConfig, which turns each "<Mood>DefaultMelody=n n n" line into a
 * Melody and appends it to the matching list in defaultMelodies. It then calls
 * SortMelodiesByLength, which orders the five melodies lists and reaches them through
 * DefinitionManager.Instance, so that singleton must be findable when Initialize runs.
 * MelodyUtil.GetDefaultMelody later indexes the default lists by length.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MelodyDefinition
{
    [System.Serializable]
    public class Note
    {
        public int note;
        public float volume = 1.0f;
        /// <summary>
        /// ParseMelody never sets this, so every note read from the config keeps 0.25;
        /// MelodyUtil.ChooseMelody sets its own values.
        /// </summary>
        public float silence = 0.25f;
    }

    [System.Serializable]
    public class Melody
    {
        public List<Note> notes = new List<Note>();
    }

    [System.Serializable]
    public class MoodMelody
    {
        public List<Melody> veryGoodMoodMelodies = new List<Melody>();
        public List<Melody> goodMoodMelodies = new List<Melody>();
        public List<Melody> neutralMoodMelodies = new List<Melody>();
        public List<Melody> badMoodMelodies = new List<Melody>();
        public List<Melody> veryBadMoodMelodies = new List<Melody>();

        /// <summary>
        /// Any level outside the five listed falls back to the neutral list.
        /// </summary>
        public List<Melody> GetMelodies(SelfCareState.MoodLevel moodLevel)
        {
            switch (moodLevel)
            {
                case SelfCareState.MoodLevel.VeryGoodMood:
                    return veryGoodMoodMelodies;
                case SelfCareState.MoodLevel.GoodMood:
                    return goodMoodMelodies;
                case SelfCareState.MoodLevel.NeutralMood:
                    return neutralMoodMelodies;
                case SelfCareState.MoodLevel.BadMood:
                    return badMoodMelodies;
                case SelfCareState.MoodLevel.VeryBadMood:
                    return veryBadMoodMelodies;
                default:
                    return neutralMoodMelodies;
            }
        }
    }

    [Header("Melodies")]
    [SerializeField]
    private TextAsset melodyConfig;

    [SerializeField]
    public MoodMelody defaultMelodies = new MoodMelody();

    [SerializeField]
    public MoodMelody melodies = new MoodMelody();

    public void Initialize()
    {
        ParseMelodyConfig();
    }

    /// <summary>
    /// values[0] is the tag, so notes start at index 1: "GoodMoodDefaultMelody = 1 3 5" splits into
    /// the tag plus 1, 3 and 5 and yields a three-note melody. A token that is not an integer makes
    /// int.Parse throw.
    /// </summary>
    private Melody ParseMelody(string[] values)
    {
        Melody melody = new Melody();
        for (int i = 1; i < values.Length; ++i)
        {
            Note note = new Note();
            note.note = int.Parse(values[i]);
            note.volume = 1.0f;
            melody.notes.Add(note);
        }
        return melody;
    }

    private void ParseMelodyConfig()
    {
        if (melodyConfig == null)
        {
            return;
        }
        string[] delims = { "\r\n", "\r", "\n" };
        string[] lines = melodyConfig.text.Split(delims, System.StringSplitOptions.None);
        // Both '=' and ' ' separate tokens, so the tag and each note come out as separate entries.
        char[] chars = { '=', ' ' };
        for (int i = 0; i < lines.Length; ++i)
        {
            string text = lines[i];
            // Empty tokens are dropped, so a double space, a trailing space or spaces around
            // '=' read as single separators.
            string[] values = text.Split(chars, System.StringSplitOptions.RemoveEmptyEntries);
            // A line needs a tag and at least one note; a blank line or a bare tag is skipped.
            if (values.Length < 2)
            {
                continue;
            }

            values[1] = values[1].Trim();
            switch (values[0])
            {
                case "VeryGoodMoodDefaultMelody":
                    defaultMelodies.veryGoodMoodMelodies.Add(ParseMelody(values));
                    break;
                case "GoodMoodDefaultMelody":
                    defaultMelodies.goodMoodMelodies.Add(ParseMelody(values));
                    break;
                case "NeutralMoodDefaultMelody":
                    defaultMelodies.neutralMoodMelodies.Add(ParseMelody(values));
                    break;
                case "BadMoodDefaultMelody":
                    defaultMelodies.badMoodMelodies.Add(ParseMelody(values));
                    break;
                case "VeryBadMoodDefaultMelody":
                    defaultMelodies.veryBadMoodMelodies.Add(ParseMelody(values));
                    break;
                // Unknown tags are ignored.
                default:
                    break;
            }
        }

        SortMelodiesByLength();
    }

    private void GenerateMelodies()
    {
        for (int i = 2; i < 16; ++i)
        {
            int[] notes = new int[i];

            // Initialize to 1
            for (int j = 0; j < i; ++j)
            {
                notes[j] = 1;
            }

            // Generate melodies of this length
            do
            {
                Melody melody = GenerateMelody(notes, i);
                melodies.veryGoodMoodMelodies.Add(melody);
                melodies.goodMoodMelodies.Add(melody);
                melodies.neutralMoodMelodies.Add(melody);
                melodies.badMoodMelodies.Add(melody);
                melodies.veryBadMoodMelodies.Add(melody);

                string text = string.Empty;
                for (int j = 0; j < i; ++j)
                {
                    text += notes[j];
                    text += " ";
                }
                Debug.Log("Created Melody with length " + i + ": " + text);
            }
            while (!IncrementNotes(notes, i));
        }
    }

    private Melody GenerateMelody(int[] notes, int length)
    {
        Melody melody = new Melody();
        for (int i = 0; i < length; ++i)
        {
            Note note = new Note();
            note.note = notes[i];
            note.volume = 1.0f;
            melody.notes.Add(note);
        }
        return melody;
    }

    private bool IncrementNotes(int[] notes, int length)
    {
        int lastIndex = length - 1;
        for (; lastIndex >= 0; --lastIndex)
        {
            if (IncrementNote(notes, lastIndex, length))
            {
                break;
            }
        }
        return lastIndex < 0;
    }

    private bool IncrementNote(int[] notes, int index, int length)
    {
        notes[index]++;
        if (notes[index] > 7)
        {
            notes[index] = 1;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Orders each of the five melodies lists by ascending note count, shortest first. List.Sort is
    /// not stable, so melodies of equal length may change their relative order. It reaches the data
    /// through DefinitionManager.Instance rather than this, and ContextMenu also lets it run from
    /// the editor.
    /// </summary>
    [ContextMenu("Sort Melodies by Length")]
    private void SortMelodiesByLength()
    {
        MelodyDefinition melodyDefinition = DefinitionManager.Instance.melodyDefinition;
        melodyDefinition.melodies.veryGoodMoodMelodies.Sort(
            delegate (Melody x, Melody y)
        {
            if (x.notes.Count < y.notes.Count)
            {
                return -1;
            }
            else if (x.notes.Count > y.notes.Count)
            {
                return 1;
            }
            return 0;
        });
        melodyDefinition.melodies.goodMoodMelodies.Sort(
            delegate (Melody x, Melody y)
        {
            if (x.notes.Count < y.notes.Count)
            {
                return -1;
            }
            else if (x.notes.Count > y.notes.Count)
            {
                return 1;
            }
            return 0;
        });
        melodyDefinition.melodies.neutralMoodMelodies.Sort(
            delegate (Melody x, Melody y)
        {
            if (x.notes.Count < y.notes.Count)
            {
                return -1;
            }
            else if (x.notes.Count > y.notes.Count)
            {
                return 1;
            }
            return 0;
        });
        melodyDefinition.melodies.badMoodMelodies.Sort(
            delegate (Melody x, Melody y)
        {
            if (x.notes.Count < y.notes.Count)
            {
                return -1;
            }
            else if (x.notes.Count > y.notes.Count)
            {
                return 1;
            }
            return 0;
        });
        melodyDefinition.melodies.veryBadMoodMelodies.Sort(
            delegate (Melody x, Melody y)
        {
            if (x.notes.Count < y.notes.Count)
            {
                return -1;
            }
            else if (x.notes.Count > y.notes.Count)
            {
                return 1;
            }
            return 0;
        });
    }
}
