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
        public GameType GameType { get; private set; }

        /// <summary>
        /// Starts a game as the launcher does; gives the starter that the submodules were handed.
        /// </summary>
        public static CampaignGameStarter Start(GameType gameType, params MBSubModuleBase[] subModules)
        {
            Game game = new Game { GameType = gameType };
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
