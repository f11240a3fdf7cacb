/*
 * Registers the camp followers behavior when a game starts, and only for campaign games.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace CampFollowers
{
    public class MySubModule : MBSubModuleBase
    {
        protected override void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
            // The cast to CampaignGameStarter below is valid only for campaigns, which this check
            // guarantees.
            if (!(game.GameType is Campaign))
            {
                // Only exists for Campaign
                return;
            }

            ((CampaignGameStarter)gameStarterObject).AddBehavior(new CampFollowersBehavior());
        }
    }
}
