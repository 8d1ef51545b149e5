// Stand-in for the native match-code engine. It computes a plain sound-alike code: the input in
// upper case, letters and digits only, consonants folded into sound groups, vowels dropped after
// the first letter, and a length that grows with the sensitivity.
using System.Text;

public static class dfMatch
{
    private const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    // The sound group of each letter above; '*' letters are dropped after the first character.
    private const string Groups = "*123*12**22455*12623*1*2*2";

    public static string dfMatchcode(string input, uint sensitivity)
    {
        int length = 1 + (int)(sensitivity / 10);
        StringBuilder code = new StringBuilder();
        char last = '\0';
        foreach (char c in input.ToUpperInvariant())
        {
            int letter = Letters.IndexOf(c);
            char group = (letter >= 0) ? Groups[letter] : c;
            if (letter < 0 && !char.IsLetterOrDigit(c))
                continue;
            if (code.Length == 0)
                code.Append(c);
            else if (group != '*' && group != last)
                code.Append(group);
            last = group;
        }
        return code.ToString().PadRight(length, '0').Substring(0, length);
    }
}
