// Stand-in for the game's TaleWorlds.* API, written from this module's calls.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TaleWorlds.Localization
{
    /// <summary>
    /// Text whose {NAME} variables are filled from MBTextManager when it is shown.
    /// </summary>
    public class TextObject
    {
        private readonly string _value;

        public TextObject(string value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return Regex.Replace(_value, @"\{(\w+)\}", match => MBTextManager.Variables.TryGetValue(match.Groups[1].Value, out TextObject variable) ? variable.ToString() : match.Value);
        }
    }

    public static class MBTextManager
    {
        internal static readonly Dictionary<string, TextObject> Variables = new Dictionary<string, TextObject>
        {
            // The game defines the gold icon; here it is a plain mark.
            { "GOLD_ICON", new TextObject("g") }
        };

        public static void SetTextVariable(string variableName, TextObject text)
        {
            Variables[variableName] = text;
        }
    }
}
