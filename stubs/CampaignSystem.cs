// Stand-in for the game's TaleWorlds.* API, written from this module's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem
{
    public class Campaign : GameType
    {
        public static Campaign Current { get; private set; }

        public GameMenuManager GameMenuManager { get; } = new GameMenuManager();
        public GameMenu CurrentMenu { get; internal set; }
        public List<Settlement> Settlements { get; } = new List<Settlement>();
        public MobileParty MainParty { get; set; }

        internal CampaignEvents Events { get; } = new CampaignEvents();

        internal void Start(CampaignGameStarter starter)
        {
            Current = this;
            foreach (CampaignBehaviorBase behavior in starter.CampaignBehaviors)
            {
                behavior.RegisterEvents();
            }
        }

        public void Tick(float dt)
        {
            Events.Tick.Invoke(dt);
        }

        public void DailyTick()
        {
            Events.DailyTick.Invoke(0);
        }
    }

    public class CampaignGameStarter : IGameStarter
    {
        public List<CampaignBehaviorBase> CampaignBehaviors { get; } = new List<CampaignBehaviorBase>();

        public void AddBehavior(CampaignBehaviorBase campaignBehavior)
        {
            CampaignBehaviors.Add(campaignBehavior);
        }
    }

    public interface IDataStore
    {
    }

    public abstract class CampaignBehaviorBase
    {
        public abstract void RegisterEvents();

        public abstract void SyncData(IDataStore dataStore);
    }

    /// <summary>
    /// A listener may clear its owner's listeners while the event runs it.
    /// </summary>
    public class CampaignEvent
    {
        private readonly List<KeyValuePair<object, Action<float>>> _listeners = new List<KeyValuePair<object, Action<float>>>();

        public void AddNonSerializedListener(object owner, Action<float> action)
        {
            _listeners.Add(new KeyValuePair<object, Action<float>>(owner, action));
        }

        public void AddNonSerializedListener(object owner, Action action)
        {
            AddNonSerializedListener(owner, dt => action());
        }

        public void ClearListeners(object owner)
        {
            _listeners.RemoveAll(listener => listener.Key == owner);
        }

        internal void Invoke(float dt)
        {
            foreach (KeyValuePair<object, Action<float>> listener in _listeners.ToList())
            {
                listener.Value(dt);
            }
        }
    }

    public class CampaignEvents
    {
        internal readonly CampaignEvent Tick = new CampaignEvent();
        internal readonly CampaignEvent DailyTick = new CampaignEvent();

        public static CampaignEvent TickEvent => Campaign.Current.Events.Tick;
        public static CampaignEvent DailyTickEvent => Campaign.Current.Events.DailyTick;
    }

    public interface IFaction
    {
    }

    public class Kingdom : IFaction
    {
    }

    public class Clan : IFaction
    {
        public Kingdom Kingdom { get; set; }

        public IFaction MapFaction => (IFaction)Kingdom ?? this;
    }

    public class CultureObject
    {
    }

    public class Hero
    {
        public static Hero MainHero => MobileParty.MainParty.LeaderHero;

        public int Gold { get; set; }
        public CultureObject Culture { get; set; }
    }

    public class MapEvent
    {
    }

    public class SiegeEvent
    {
    }

    public class Army
    {
        public MobileParty LeaderParty { get; set; }
    }

    public class TroopRoster
    {
        public int TotalManCount { get; set; }
    }

    public class MobileParty
    {
        public static MobileParty MainParty => Campaign.Current.MainParty;

        public TroopRoster MemberRoster { get; } = new TroopRoster();
        public ItemRoster ItemRoster { get; } = new ItemRoster();
        public float RecentEventsMorale { get; set; }
        public Army Army { get; set; }
        public MapEvent MapEvent { get; set; }
        public SiegeEvent SiegeEvent { get; set; }
        public Hero LeaderHero { get; set; }
        public Clan ActualClan { get; set; }
        public IFaction MapFaction => ActualClan?.MapFaction;
        public Vec2 Position2D { get; set; }
    }

    public class Town
    {
    }

    public class Settlement
    {
        public Town Town { get; set; }
        public bool IsTown => Town != null;
        public Clan OwnerClan { get; set; }
        public IFaction MapFaction => OwnerClan?.MapFaction;
        public CultureObject Culture { get; set; }
        public ItemRoster ItemRoster { get; } = new ItemRoster();
        public Vec2 Position2D { get; set; }

        public static Settlement FindFirst(Func<Settlement, bool> predicate)
        {
            return Campaign.Current.Settlements.FirstOrDefault(predicate);
        }

        public static IEnumerable<Settlement> FindSettlementsAroundPosition(Vec2 position, float radius)
        {
            return Campaign.Current.Settlements.Where(settlement => settlement.Position2D.Distance(position) <= radius);
        }
    }

    public struct ItemRosterElement
    {
        public ItemRosterElement(ItemObject item, int amount)
        {
            EquipmentElement = new EquipmentElement(item);
            Amount = amount;
        }

        public EquipmentElement EquipmentElement { get; }
        public int Amount { get; set; }
    }

    public class ItemRoster : List<ItemRosterElement>
    {
        public ItemRoster()
        {
        }

        public ItemRoster(ItemRoster other) : base(other)
        {
        }

        public void AddToCounts(ItemObject item, int number)
        {
            int index = FindIndex(e => e.EquipmentElement.Item == item);
            if (index < 0)
            {
                index = Count;
                Add(new ItemRosterElement(item, 0));
            }

            this[index] = new ItemRosterElement(item, this[index].Amount + number);
            if (this[index].Amount <= 0)
            {
                RemoveAt(index);
            }
        }
    }

    public static class InventoryManager
    {
        public enum InventoryCategoryType
        {
            None
        }

        private static Action _doneLogic;

        /// <summary>
        /// Null while no trade screen is open.
        /// </summary>
        public static ItemRoster TradeRoster { get; private set; }

        /// <summary>
        /// Only the roster and the done callback are kept. The town and merchantItemType are
        /// ignored and nothing is shown, whereas the game opens its inventory screen in trade mode.
        /// </summary>
        public static void OpenScreenAsTrade(ItemRoster leftRoster, Town town, InventoryCategoryType merchantItemType, Action doneLogicExtrasDelegate)
        {
            TradeRoster = leftRoster;
            _doneLogic = doneLogicExtrasDelegate;
        }

        /// <summary>
        /// A drag on the trade screen; false when the first roster holds fewer.
        /// </summary>
        public static bool MoveItem(ItemRoster from, ItemRoster to, string itemId, int amount)
        {
            ItemRosterElement element = from.FirstOrDefault(e => e.EquipmentElement.Item.StringId == itemId);
            if (amount <= 0 || element.Amount < amount)
            {
                return false;
            }

            ItemObject item = element.EquipmentElement.Item;
            from.AddToCounts(item, -amount);
            to.AddToCounts(item, amount);
            return true;
        }

        public static void CloseScreen()
        {
            TradeRoster = null;
            _doneLogic();
        }
    }
}
