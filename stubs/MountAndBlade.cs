// Stand-in for the game's TaleWorlds.* API, written from this module's calls.
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    /// <summary>
    /// Base of every module's entry class; Game.Start calls it when a game begins.
    /// </summary>
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
        }
    }
}
