/// <summary>
/// Converts a note number plus an offset into a playback pitch multiplier. A lookup turns the
/// summed note into a tone count, and the tone count becomes 2 raised to tone/12. Note 7 maps to
/// pitch 1.0, note 0 to 0.5 and note 14 to 2.0.
/// </summary>
public class AudioUtil
{
    public static float CalculatePitchFromNote(int note, int adjustNote)
    {
        // Example: note 3 with adjustNote 2 sums to 5, which maps to -3 and gives a pitch of about
        // 0.841.
        int toneCount = CalculateToneCount(note + adjustNote);
        float pitch = CalculatePitchFromTone(toneCount);
        return pitch;
    }

    public static float CalculatePitchFromTone(int tone)
    {
        // 2^(1/12) is about 1.0595. Raising it to the tone gives 2^(tone/12), so +12 doubles the
        // pitch and -12 halves it.
        double tempo = System.Math.Pow(2.0, (1.0 / 12.0));
        double number = System.Math.Pow(tempo, (double)tone);

        return (float)number;
    }

    /// <summary>
    /// The table covers -7 to 14 in steps of 2,2,1,2,2,2,1 per seven notes.
    /// </summary>
    private static int CalculateToneCount(int note)
    {
        switch (note)
        {
            case -7:
                {
                    return -24;
                }
            case -6:
                {
                    return -22;
                }
            case -5:
                {
                    return -20;
                }
            case -4:
                {
                    return -19;
                }
            case -3:
                {
                    return -17;
                }
            case -2:
                {
                    return -15;
                }
            case -1:
                {
                    return -13;
                }
            case 0:
                {
                    return -12;
                }
            case 1:
                {
                    return -10;
                }
            case 2:
                {
                    return -8;
                }
            case 3:
                {
                    return -7;
                }
            case 4:
                {
                    return -5;
                }
            case 5:
                {
                    return -3;
                }
            case 6:
                {
                    return -1;
                }
            case 7:
                {
                    return 0;
                }
            case 8:
                {
                    return 2;
                }
            case 9:
                {
                    return 4;
                }
            case 10:
                {
                    return 5;
                }
            case 11:
                {
                    return 7;
                }
            case 12:
                {
                    return 9;
                }
            case 13:
                {
                    return 11;
                }
            case 14:
                {
                    return 12;
                }
        }

        // Sums outside -7..14 land here and play at pitch 1.0, the same as note 7.
        return 0;
    }
}
