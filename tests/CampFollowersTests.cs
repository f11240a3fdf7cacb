/*
 * Exercises the module through the stub API with xUnit. Most tests build the example world with
 * Program.CreateWorld, start it through StartCampaign, and then read menus, options and rosters.
 * The OptionIds and Option helpers switch the current menu as they look things up, so an assert on
 * CurrentMenu sees whatever the last helper or tick left there. Campaign.Current, the open trade
 * roster and the text variables are static. Each world replaces the previous one only once
 * Game.Start runs for it.
 */
using System;
using System.IO;
using System.Linq;
using CampFollowers.Example;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.Core;
using TaleWorlds.Library;
using Xunit;

// The stand-in holds game-wide state like the game, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CampFollowers.Tests
{
    public class CampFollowersTests
    {
        [Fact]
        public void Start_AddsTheBehaviorToACampaignOnly()
        {
            // With a Campaign, the starter ends with exactly one behaviour, a
            // CampFollowersBehavior. With a plain GameType, Game.Start never calls Campaign.Start,
            // and the starter it hands back stays empty.
            Assert.IsType<CampFollowersBehavior>(Assert.Single(Game.Start(Program.CreateWorld(), Program.LoadSubModule()).CampaignBehaviors));
            Assert.Empty(Game.Start(new GameType(), new MySubModule()).CampaignBehaviors);
        }

        [Fact]
        public void Tick_AddsTheOptionsOnceEachMenuExists()
        {
            // The army's leader is a bare party with no map or siege event. join_siege_event is
            // left out for now.
            Campaign campaign = new Campaign { MainParty = new MobileParty { Army = new Army { LeaderParty = new MobileParty() } } };
            campaign.GameMenuManager.AddGameMenu("join_encounter");
            campaign.GameMenuManager.AddGameMenu("army_wait");
            Game.Start(campaign, new MySubModule());
            campaign.Tick(1);
            // While join_siege_event is missing, the tick switches to no menu. The next assert
            // still finds both options on army_wait.
            Assert.Null(campaign.CurrentMenu);
            Assert.Equal("whores equipment_trader", OptionIds("army_wait"));

            campaign.GameMenuManager.AddGameMenu("join_siege_event");
            campaign.Tick(1);
            // Once the last menu exists, the next tick ends on army_wait, the menu for a leader
            // with neither event.
            Assert.Equal("army_wait", campaign.CurrentMenu.StringId);

            // Once all are in, later ticks neither add options nor switch menus.
            Assert.Equal("equipment_trader", OptionIds("join_siege_event"));
            // OptionIds just switched to join_siege_event. Finding it still current after this
            // tick shows the tick switched nothing.
            campaign.Tick(1);
            Assert.Equal("join_siege_event", campaign.CurrentMenu.StringId);
            // One copy of each option after three ticks means no tick added it twice.
            Assert.Equal("equipment_trader", OptionIds("join_encounter"));
            Assert.Equal("whores equipment_trader", OptionIds("army_wait"));
        }

        [Fact]
        public void Tick_SwitchesToTheMenuForTheArmyLeadersState()
        {
            Assert.Equal("join_encounter", StartCampaign(campaign => campaign.MainParty.Army.LeaderParty.MapEvent = new MapEvent()).CurrentMenu.StringId);
            Assert.Equal("join_siege_event", StartCampaign(campaign => campaign.MainParty.Army.LeaderParty.SiegeEvent = new SiegeEvent()).CurrentMenu.StringId);
            Assert.Equal("army_wait", StartCampaign().CurrentMenu.StringId);
            // A main party that leads its own army, and one in no army at all, both leave
            // CurrentMenu null.
            Assert.Null(StartCampaign(campaign => campaign.MainParty.Army.LeaderParty = campaign.MainParty).CurrentMenu);
            Assert.Null(StartCampaign(campaign => campaign.MainParty.Army = null).CurrentMenu);
        }

        [Fact]
        public void EquipmentTrader_TradesTheTownsEquipmentAndWritesItBack()
        {
            Campaign campaign = StartCampaign();
            // Picking opens the trade screen, so TradeRoster holds the offer until CloseScreen.
            Assert.True(Option("army_wait", "equipment_trader").Pick());
            ItemRoster offer = InventoryManager.TradeRoster;
            ItemRoster party = campaign.MainParty.ItemRoster;
            // The town holds sword 3, horse 2, grain 20 and shield 2, but only the sword and
            // shield are offered.
            Assert.Equal("sword x3, shield x2", Program.Describe(offer));
            Assert.True(InventoryManager.MoveItem(offer, party, "shield", 1));
            Assert.True(InventoryManager.MoveItem(party, offer, "axe", 1));
            Assert.True(InventoryManager.MoveItem(party, offer, "grain", 5));
            InventoryManager.CloseScreen();
            // Traced write-back: shield 2 - 1 = 1. Grain 20 + 5 = 25 stays in one entry because
            // the same grain object is matched. The axe is appended as a new entry, and the horse,
            // never offered, keeps its 2.
            Assert.Equal("sword x3, horse x2, grain x25, shield x1, axe x1", Program.Describe(campaign.Settlements.Single().ItemRoster));
        }

        [Fact]
        public void EquipmentTrader_FindsTheTownByClanThenFactionThenCultureThenNearness()
        {
            Campaign campaign = StartCampaign();
            MobileParty leader = campaign.MainParty.Army.LeaderParty;
            // Without a kingdom a clan is its own map faction, so the faction town's clan would
            // then share nothing with the leader.
            leader.ActualClan.Kingdom = new Kingdom();
            Vec2 far = new Vec2(5000, 5000);

            // Each town stocks one item named for what it shares with the army's leader; the one
            // found is taken away before the next search.
            campaign.Settlements.Clear();
            AddTown("far", new Clan(), new CultureObject(), far);
            // The leader's position is the default (0, 0), so this town is at distance 0 and the
            // far ones are about 7071 away.
            AddTown("near", new Clan(), new CultureObject(), leader.Position2D);
            AddTown("culture", new Clan(), leader.LeaderHero.Culture, far);
            AddTown("faction", new Clan { Kingdom = leader.ActualClan.Kingdom }, new CultureObject(), far);
            AddTown("clan", leader.ActualClan, new CultureObject(), far);
            // The towns were added worst match first, so the last one is always the one expected
            // and the one removed. "far" is never reached.
            foreach (string expected in new[] { "clan", "faction", "culture", "near" })
            {
                Option("army_wait", "equipment_trader").Pick();
                Assert.Equal(expected + " x1", Program.Describe(InventoryManager.TradeRoster));
                InventoryManager.CloseScreen();
                campaign.Settlements.RemoveAt(campaign.Settlements.Count - 1);
            }

            // Outside an army the join menus hide it.
            campaign.MainParty.Army = null;
            // Show gives null for a hidden option.
            Assert.Null(Option("join_encounter", "equipment_trader").Show());
            Assert.Null(Option("join_siege_event", "equipment_trader").Show());
        }

        [Fact]
        public void Whores_ChargesThePartysPriceOncePerDay()
        {
            Campaign campaign = StartCampaign();
            GameMenuOption whores = Option("army_wait", "whores");
            // 12 men at 30 gold each is 360, so 359 is one short and the option is greyed out.
            Hero.MainHero.Gold = 359;
            Assert.False(whores.Show().IsEnabled);
            // The {GOLD_ICON} variable is filled from MBTextManager when the text is turned into a
            // string, which gives the "g".
            Assert.Equal("Whores; 30 gold per man! (360g)", whores.Text.ToString());
            Assert.False(whores.Pick());

            Hero.MainHero.Gold = 1000;
            StringWriter messages = new StringWriter();
            TextWriter standardOutput = Console.Out;
            // InformationManager writes to standard output, so its messages are captured here and
            // the old writer is put back before the asserts.
            Console.SetOut(messages);
            Assert.True(whores.Pick());
            // The second pick on the same day still returns true but charges nothing: 1000 - 360 =
            // 640, and morale rises only to 20.
            Assert.True(whores.Pick());
            Console.SetOut(standardOutput);
            Assert.Contains("(+20 Morale)", messages.ToString());
            Assert.Contains("Come back later", messages.ToString());
            Assert.Equal(640, Hero.MainHero.Gold);
            Assert.Equal(20, campaign.MainParty.RecentEventsMorale);

            campaign.DailyTick();
            // After a daily tick the price is charged again: 640 - 360 = 280, and morale reaches
            // 40.
            Assert.True(whores.Pick());
            Assert.Equal(280, Hero.MainHero.Gold);
            Assert.Equal(40, campaign.MainParty.RecentEventsMorale);
        }

        [Fact]
        public void RemoveMenuOption_RemovesByIdAndLeavesTheMenuForAnUnknownId()
        {
            StartCampaign();
            // An unknown option id and an unknown menu id both leave army_wait as it was.
            MyMenuHelper.RemoveMenuOption("army_wait", "unknown");
            MyMenuHelper.RemoveMenuOption("unknown", "whores");
            Assert.Equal("whores equipment_trader", OptionIds("army_wait"));
            MyMenuHelper.RemoveMenuOption("army_wait", "whores");
            Assert.Equal("equipment_trader", OptionIds("army_wait"));
        }

        /// <summary>
        /// Starts the example's world with the module and runs the first tick.
        /// </summary>
        private static Campaign StartCampaign(Action<Campaign> setUp = null)
        {
            Campaign campaign = Program.CreateWorld();
            // MySubModule is handed over directly rather than loaded from SubModule.xml as
            // Program.Main does.
            Game.Start(campaign, new MySubModule());
            // setUp runs after Game.Start has set Campaign.Current and registered the listeners,
            // but before the first tick, so that tick sees the changed leader or army.
            setUp?.Invoke(campaign);
            campaign.Tick(1);
            return campaign;
        }

        private static void AddTown(string itemId, Clan owner, CultureObject culture, Vec2 position)
        {
            Settlement town = new Settlement { Town = new Town(), OwnerClan = owner, Culture = culture, Position2D = position };
            town.ItemRoster.AddToCounts(new ItemObject(itemId), 1);
            // Campaign.Current is the campaign of the latest Game.Start.
            Campaign.Current.Settlements.Add(town);
        }

        private static string OptionIds(string menuId)
        {
            // Switching the current menu is a side effect that later asserts on CurrentMenu rely
            // on.
            GameMenu.SwitchToMenu(menuId);
            return string.Join(" ", Campaign.Current.CurrentMenu.MenuOptions.Select(option => option.IdString));
        }

        private static GameMenuOption Option(string menuId, string optionId)
        {
            GameMenu.SwitchToMenu(menuId);
            // Single throws when the menu holds no option with that id, or more than one.
            return Campaign.Current.CurrentMenu.MenuOptions.Single(option => option.IdString == optionId);
        }
    }
}
