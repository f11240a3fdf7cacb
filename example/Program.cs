// Stand-in for the game as host: loads the module that SubModule.xml names, starts a campaign in a
// small world and takes menu choices typed on standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace CampFollowers.Example
{
    public static class Program
    {
        public static void Main()
        {
            Campaign campaign = CreateWorld();
            Game.Start(campaign, LoadSubModule());
            campaign.Tick(0.1f);
            Print(campaign);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Run(campaign, line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                Print(campaign);
            }
        }

        /// <summary>
        /// Creates the entry class that SubModule.xml names, from the DLL it names.
        /// </summary>
        public static MBSubModuleBase LoadSubModule()
        {
            XElement subModule = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "SubModule.xml")).Root.Element("SubModules").Element("SubModule");
            Assembly assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, subModule.Element("DLLName").Attribute("value").Value));
            return (MBSubModuleBase)Activator.CreateInstance(assembly.GetType(subModule.Element("SubModuleClassType").Attribute("value").Value));
        }

        /// <summary>
        /// The player's party of 12 men in an army led by another clan's lord, whose clan owns a
        /// town; the game's menus that the module adds to.
        /// </summary>
        public static Campaign CreateWorld()
        {
            Campaign campaign = new Campaign();
            campaign.GameMenuManager.AddGameMenu("join_encounter");
            campaign.GameMenuManager.AddGameMenu("join_siege_event");
            campaign.GameMenuManager.AddGameMenu("army_wait");

            ItemObject grain = new ItemObject("grain") { IsFood = true, IsTradeGood = true };
            CultureObject culture = new CultureObject();
            Clan lordClan = new Clan();
            MobileParty lordParty = new MobileParty { LeaderHero = new Hero { Culture = culture }, ActualClan = lordClan, Position2D = new Vec2(10, 10) };
            lordParty.Army = new Army { LeaderParty = lordParty };

            MobileParty mainParty = new MobileParty { LeaderHero = new Hero { Gold = 1000, Culture = culture }, ActualClan = new Clan(), Army = lordParty.Army };
            mainParty.MemberRoster.TotalManCount = 12;
            mainParty.ItemRoster.AddToCounts(new ItemObject("axe"), 1);
            mainParty.ItemRoster.AddToCounts(grain, 5);
            campaign.MainParty = mainParty;

            Settlement town = new Settlement { Town = new Town(), OwnerClan = lordClan, Culture = culture };
            town.ItemRoster.AddToCounts(new ItemObject("sword"), 3);
            town.ItemRoster.AddToCounts(new ItemObject("horse") { IsAnimal = true }, 2);
            town.ItemRoster.AddToCounts(grain, 20);
            town.ItemRoster.AddToCounts(new ItemObject("shield"), 2);
            campaign.Settlements.Add(town);
            return campaign;
        }

        private static void Run(Campaign campaign, string[] words)
        {
            ItemRoster offer = InventoryManager.TradeRoster;
            ItemRoster party = campaign.MainParty.ItemRoster;
            if (offer != null && words.Length == 1 && words[0] == "done")
            {
                InventoryManager.CloseScreen();
                foreach (Settlement town in campaign.Settlements.Where(s => s.IsTown))
                {
                    Console.WriteLine("Town stock: " + Describe(town.ItemRoster));
                }
            }
            else if (offer != null && words.Length == 3 && (words[0] == "buy" || words[0] == "sell") && int.TryParse(words[2], out int amount))
            {
                bool moved = words[0] == "buy" ? InventoryManager.MoveItem(offer, party, words[1], amount) : InventoryManager.MoveItem(party, offer, words[1], amount);
                if (!moved)
                {
                    Console.WriteLine("Not that many " + words[1] + " to " + words[0] + ".");
                }
            }
            else if (offer != null)
            {
                Console.WriteLine("The trade screen takes: buy ITEM N, sell ITEM N, done");
            }
            else if (words.Length == 1 && words[0] == "day")
            {
                campaign.DailyTick();
            }
            else if (words.Length == 1 && int.TryParse(words[0], out int number) && number >= 1 && number <= ShownOptions(campaign).Count)
            {
                if (!ShownOptions(campaign)[number - 1].Pick())
                {
                    Console.WriteLine("That option can't be picked now.");
                }
            }
            else
            {
                Console.WriteLine("Commands: the number of a shown option, or day");
            }
        }

        private static List<GameMenuOption> ShownOptions(Campaign campaign)
        {
            return campaign.CurrentMenu == null ? new List<GameMenuOption>() : campaign.CurrentMenu.MenuOptions.Where(option => option.Show() != null).ToList();
        }

        private static void Print(Campaign campaign)
        {
            if (InventoryManager.TradeRoster != null)
            {
                Console.WriteLine("Trade screen. On offer: " + Describe(InventoryManager.TradeRoster) + ". Your party: " + Describe(campaign.MainParty.ItemRoster));
                return;
            }

            Console.WriteLine("== " + (campaign.CurrentMenu?.StringId ?? "no menu") + " ==");
            int number = 1;
            foreach (GameMenuOption option in campaign.CurrentMenu?.MenuOptions ?? new List<GameMenuOption>())
            {
                MenuCallbackArgs args = option.Show();
                if (args != null)
                {
                    Console.WriteLine(number++ + ". " + option.Text + (args.IsEnabled ? "" : " (greyed out)"));
                }
            }

            Console.WriteLine("Gold: " + Hero.MainHero.Gold + ", morale: " + campaign.MainParty.RecentEventsMorale);
        }

        private static string Describe(ItemRoster roster)
        {
            return string.Join(", ", roster.Select(element => element.EquipmentElement.Item.StringId + " x" + element.Amount));
        }
    }
}
