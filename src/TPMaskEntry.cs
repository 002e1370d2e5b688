/*
 * Reformats the text after each change. Characters listed in FormatCharacters are dropped, and the
 * first Mask rule whose inclusive Start–End range holds the remaining length is picked. That
 * rule's placeholders are then filled from those raw characters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Rendator
{
    /// <summary>
    /// An entry that formats what is typed: the format characters are taken out, and the rule
    /// whose length range holds the rest formats it, e.g. "{0:3}-{3:}" gives "555-1234".
    /// </summary>
    public class TPMaskEntry : TPEntry
    {
        public TPMaskEntry()
        {
            TextChanged += (sender, e) => ApplyMask();
        }

        public string FormatCharacters { get; set; }

        public List<MaskRules> Mask { get; set; }

        void ApplyMask()
        {
            if (Mask == null || string.IsNullOrEmpty(Text))
            {
                return;
            }
            var raw = new string(Text.Where(c => FormatCharacters == null || FormatCharacters.IndexOf(c) < 0).ToArray());
            var rule = Mask.FirstOrDefault(m => raw.Length >= m.Start && raw.Length <= m.End);
            if (rule == null || string.IsNullOrEmpty(rule.Mask))
            {
                return;
            }
            var formatted = Regex.Replace(rule.Mask, @"\{(\d+):(\d*)\}", part =>
            {
                var start = int.Parse(part.Groups[1].Value);
                if (start >= raw.Length)
                {
                    return string.Empty;
                }
                // An empty length runs to the end, and a longer one is cut to what is left, so raw
                // "55512" with "{0:3}-{3:4}" gives "555-12".
                var length = part.Groups[2].Value.Length == 0 ? raw.Length - start : System.Math.Min(int.Parse(part.Groups[2].Value), raw.Length - start);
                return raw.Substring(start, length);
            });
            // Assigning Text raises TextChanged again, so this check ends that re-entry once a
            // pass gives back the same text.
            if (formatted != Text)
            {
                Text = formatted;
            }
        }
    }
}
