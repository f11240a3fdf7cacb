// Stand-in for the game's TaleWorlds.* API, written from this module's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem
{
    /// <summary>
    /// The campaign game: its world, menus and events. Game.Start makes it the current one.
    /// </summary>
    public class Campaign : GameType
    {
        private readonly CampaignEvents _events = new CampaignEvents();

        public static Campaign Current { get; private set; }

        public GameMenuManager GameMenuManager { get; } = new GameMenuManager();
        public GameMenu CurrentMenu { get; internal set; }
        public List<Settlement> Settlements { get; } = new List<Settlement>();
        public MobileParty MainParty { get; set; }

        internal CampaignEvents Events => _events;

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
            _events.Tick.Invoke(dt);
        }

        public void DailyTick()
        {
            _events.DailyTick.Invoke();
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
    /// An event whose listeners are kept by owner; a listener may clear its owner's listeners
    /// while the event runs it.
    /// </summary>
    public class CampaignEvent<T>
    {
        private readonly List<KeyValuePair<object, Action<T>>> _listeners = new List<KeyValuePair<object, Action<T>>>();

        public void AddNonSerializedListener(object owner, Action<T> action)
        {
            _listeners.Add(new KeyValuePair<object, Action<T>>(owner, action));
        }

        public void ClearListeners(object owner)
        {
            _listeners.RemoveAll(listener => listener.Key == owner);
        }

        internal void Invoke(T arg)
        {
            foreach (KeyValuePair<object, Action<T>> listener in _listeners.ToList())
            {
                listener.Value(arg);
            }
        }
    }

    public class CampaignEvent : CampaignEvent<object>
    {
        public void AddNonSerializedListener(object owner, Action action)
        {
            AddNonSerializedListener(owner, arg => action());
        }

        internal void Invoke()
        {
            Invoke(null);
        }
    }

    /// <summary>
    /// The current campaign's events; a new campaign starts with no listeners.
    /// </summary>
    public class CampaignEvents
    {
        internal readonly CampaignEvent<float> Tick = new CampaignEvent<float>();
        internal readonly CampaignEvent DailyTick = new CampaignEvent();

        public static CampaignEvent<float> TickEvent => Campaign.Current.Events.Tick;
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

        /// <summary>
        /// The clan's kingdom, or the clan itself when it has none.
        /// </summary>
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

    public class ItemRosterElement
    {
        public ItemRosterElement(ItemObject item, int amount)
        {
            EquipmentElement = new EquipmentElement(item);
            Amount = amount;
        }

        public EquipmentElement EquipmentElement { get; }
        public int Amount { get; set; }
    }

    public class ItemRoster : IEnumerable<ItemRosterElement>
    {
        private readonly List<ItemRosterElement> _elements = new List<ItemRosterElement>();

        public ItemRoster()
        {
        }

        public ItemRoster(ItemRoster other)
        {
            foreach (ItemRosterElement element in other)
            {
                _elements.Add(new ItemRosterElement(element.EquipmentElement.Item, element.Amount));
            }
        }

        public int Count => _elements.Count;

        public ItemRosterElement this[int index] => _elements[index];

        public void Remove(ItemRosterElement element)
        {
            _elements.Remove(element);
        }

        /// <summary>
        /// Adds a new entry for an item the roster lacks; an entry that falls to 0 leaves it.
        /// </summary>
        public void AddToCounts(ItemObject item, int number)
        {
            ItemRosterElement element = _elements.Find(e => e.EquipmentElement.Item == item);
            if (element == null)
            {
                element = new ItemRosterElement(item, 0);
                _elements.Add(element);
            }

            element.Amount += number;
            if (element.Amount <= 0)
            {
                _elements.Remove(element);
            }
        }

        public IEnumerator<ItemRosterElement> GetEnumerator()
        {
            return _elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Holds the one trade screen that can be open; the host moves items and closes it.
    /// </summary>
    public static class InventoryManager
    {
        public enum InventoryCategoryType
        {
            None
        }

        private static Action _doneLogic;

        /// <summary>
        /// The stock on offer while a trade screen is open, else null.
        /// </summary>
        public static ItemRoster TradeRoster { get; private set; }

        public static void OpenScreenAsTrade(ItemRoster leftRoster, Town town, InventoryCategoryType merchantItemType, Action doneLogicExtrasDelegate)
        {
            TradeRoster = leftRoster;
            _doneLogic = doneLogicExtrasDelegate;
        }

        /// <summary>
        /// Moves amount of the item with itemId from one roster to the other, as a drag on the
        /// screen; false when the first holds fewer.
        /// </summary>
        public static bool MoveItem(ItemRoster from, ItemRoster to, string itemId, int amount)
        {
            ItemRosterElement element = from.FirstOrDefault(e => e.EquipmentElement.Item.StringId == itemId);
            if (element == null || amount <= 0 || element.Amount < amount)
            {
                return false;
            }

            ItemObject item = element.EquipmentElement.Item;
            from.AddToCounts(item, -amount);
            to.AddToCounts(item, amount);
            return true;
        }

        /// <summary>
        /// Closes the open screen and runs the action it was opened with.
        /// </summary>
        public static void CloseScreen()
        {
            Action doneLogic = _doneLogic;
            TradeRoster = null;
            _doneLogic = null;
            doneLogic();
        }
    }
}
