/*
 * Edits campaign game menus through reflection on non-public GameMenuManager and GameMenu members.
 * Both methods act on Campaign.Current, so they need a running campaign. Any exception thrown by
 * the reflection calls reaches the caller, which CampFollowersBehavior catches so it can retry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace CampFollowers
{
    internal static class MyMenuHelper
    {
        internal static void AddGameMenuOption(string menuId, string optionId, string optionText, GameMenuOption.OnConditionDelegate condition, GameMenuOption.OnConsequenceDelegate consequence, bool isLeave = false, int index = -1, bool isRepeatable = false)
        {
            BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance;

            // Looks up the menu by id through the non-public GetGameMenu. It then selects the
            // AddOption overload by its exact eight-parameter signature and passes null as the
            // final argument. An index of -1 and false for both flags are the defaults.
            GameMenu gameMenu = (GameMenu)(typeof(GameMenuManager)).GetMethod("GetGameMenu", bindingFlags).Invoke(Campaign.Current.GameMenuManager, new object[] { menuId });

            (typeof(GameMenu)).GetMethod("AddOption", bindingFlags, null, new[] {
                    typeof(string),
                    typeof(TextObject),
                    typeof(GameMenuOption.OnConditionDelegate),
                    typeof(GameMenuOption.OnConsequenceDelegate),
                    typeof(int),
                    typeof(bool),
                    typeof(bool),
                    typeof(object)
                }, null).Invoke(gameMenu, new object[] { optionId, new TextObject(optionText), condition, consequence, index, isLeave, isRepeatable, null });
        }

        internal static void RemoveMenuOption(string menuId, string optionId)
        {
            BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance;

            // Reads the manager's private menu dictionary directly, because menus are matched here
            // by StringId rather than by dictionary key.
            Dictionary<string, GameMenu> _gameMenus = (Dictionary<string, GameMenu>)typeof(GameMenuManager).GetField("_gameMenus", bindingFlags).GetValue(Campaign.Current.GameMenuManager);

            // ToList snapshots the entries, so the loop is not enumerating the live dictionary.
            foreach (KeyValuePair<string, GameMenu> gameMenu in _gameMenus.ToList())
            {
                GameMenu g = gameMenu.Value;

                if (g.StringId != menuId)
                {
                    continue;
                }

                bool found = false;
                // Removes only the first option whose IdString matches, then stops scanning every
                // remaining menu.
                foreach (GameMenuOption gameMenuOption in g.MenuOptions.ToList())
                {
                    if (gameMenuOption.IdString == optionId)
                    {
                        (typeof(GameMenu)).GetMethod("RemoveMenuOption", bindingFlags).Invoke(gameMenu.Value, new object[] { gameMenuOption });

                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    break;
                }
            }
        }
    }
}
