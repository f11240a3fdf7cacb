// Stand-in for the game's TaleWorlds.* API, written from this module's calls.
using TaleWorlds.CampaignSystem;
using TaleWorlds.MountAndBlade;

namespace TaleWorlds.Core
{
    public class GameType
    {
    }

    public interface IGameStarter
    {
    }

    public class Game
    {
        private Game(GameType gameType)
        {
            GameType = gameType;
        }

        public GameType GameType { get; }

        /// <summary>
        /// Starts a game of the given type with the given submodules, as the launcher does, and
        /// gives the starter they were handed.
        /// </summary>
        public static CampaignGameStarter Start(GameType gameType, params MBSubModuleBase[] subModules)
        {
            Game game = new Game(gameType);
            CampaignGameStarter starter = new CampaignGameStarter();
            foreach (MBSubModuleBase subModule in subModules)
            {
                subModule.OnGameStart(game, starter);
            }

            (gameType as Campaign)?.Start(starter);
            return starter;
        }
    }

    public class BasicCharacterObject
    {
    }

    public class ItemObject
    {
        public ItemObject(string stringId)
        {
            StringId = stringId;
        }

        public string StringId { get; }
        public bool IsAnimal { get; set; }
        public bool IsTradeGood { get; set; }
        public bool IsFood { get; set; }
    }

    public struct EquipmentElement
    {
        public EquipmentElement(ItemObject item)
        {
            Item = item;
        }

        public ItemObject Item { get; }
    }
}
