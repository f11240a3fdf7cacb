// Stand-in for the game's TaleWorlds.* API, written from this module's calls.
using System.Collections.Generic;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.GameMenus
{
    public class MenuCallbackArgs
    {
        public GameMenuOption.LeaveType optionLeaveType;

        public bool IsEnabled { get; set; } = true;
    }

    public class GameMenuOption
    {
        public delegate bool OnConditionDelegate(MenuCallbackArgs args);

        public delegate void OnConsequenceDelegate(MenuCallbackArgs args);

        public enum LeaveType
        {
            Trade,
            Pillage
        }

        private readonly OnConditionDelegate _condition;
        private readonly OnConsequenceDelegate _consequence;

        internal GameMenuOption(string idString, TextObject text, OnConditionDelegate condition, OnConsequenceDelegate consequence)
        {
            IdString = idString;
            Text = text;
            _condition = condition;
            _consequence = consequence;
        }

        public string IdString { get; }
        public TextObject Text { get; }

        /// <summary>
        /// Runs the condition as the menu is drawn; null when the option is hidden.
        /// </summary>
        public MenuCallbackArgs Show()
        {
            MenuCallbackArgs args = new MenuCallbackArgs();
            return _condition(args) ? args : null;
        }

        public bool Pick()
        {
            MenuCallbackArgs args = Show();
            if (args == null || !args.IsEnabled)
            {
                return false;
            }

            _consequence(args);
            return true;
        }
    }

    public class GameMenu
    {
        private readonly List<GameMenuOption> _options = new List<GameMenuOption>();

        internal GameMenu(string stringId)
        {
            StringId = stringId;
        }

        public string StringId { get; }
        public IReadOnlyList<GameMenuOption> MenuOptions => _options;

        public static void SwitchToMenu(string menuId)
        {
            Campaign.Current.CurrentMenu = Campaign.Current.GameMenuManager.GetGameMenu(menuId);
        }

        internal void AddOption(string optionId, TextObject optionText, GameMenuOption.OnConditionDelegate condition, GameMenuOption.OnConsequenceDelegate consequence, int index, bool isLeave, bool isRepeatable, object relatedObject)
        {
            // Only the id, text and two delegates are kept. isLeave, isRepeatable and
            // relatedObject are ignored, so unlike in the game no option is marked as a leave
            // option.
            _options.Insert(index == -1 ? _options.Count : index, new GameMenuOption(optionId, optionText, condition, consequence));
        }

        internal void RemoveMenuOption(GameMenuOption option)
        {
            _options.Remove(option);
        }
    }

    public class GameMenuManager
    {
        private readonly Dictionary<string, GameMenu> _gameMenus = new Dictionary<string, GameMenu>();

        public void AddGameMenu(string menuId)
        {
            _gameMenus[menuId] = new GameMenu(menuId);
        }

        /// <summary>
        /// Null for a menu that has not been added yet.
        /// </summary>
        internal GameMenu GetGameMenu(string menuId)
        {
            _gameMenus.TryGetValue(menuId, out GameMenu menu);
            return menu;
        }
    }
}
