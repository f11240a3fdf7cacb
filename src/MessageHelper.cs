/*
 * Thin wrappers over InformationManager. DisplayNotification shows a quick notice with a character
 * attached, priority 0 and an empty sound string. DisplayMessage writes a line to the message log,
 * optionally coloured. The TextObject overloads convert the text to a string first.
 */
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace CampFollowers
{
    internal static class MessageHelper
    {
        /// <summary>
        /// The plain string is wrapped in a new TextObject before being shown.
        /// </summary>
        internal static void DisplayNotification(string msg, BasicCharacterObject character)
        {
            InformationManager.AddQuickInformation(new TextObject(msg), 0, character, "");
        }

        internal static void DisplayNotification(TextObject textObj, BasicCharacterObject character)
        {
            InformationManager.AddQuickInformation(textObj, 0, character, "");
        }

        internal static void DisplayMessage(string msg)
        {
            InformationManager.DisplayMessage(new InformationMessage(msg));
        }

        internal static void DisplayMessage(TextObject textObj)
        {
            InformationManager.DisplayMessage(new InformationMessage(textObj.ToString()));
        }

        internal static void DisplayMessage(string msg, Color color)
        {
            InformationManager.DisplayMessage(new InformationMessage(msg, color));
        }

        internal static void DisplayMessage(TextObject textObj, Color color)
        {
            InformationManager.DisplayMessage(new InformationMessage(textObj.ToString(), color));
        }
    }
}
