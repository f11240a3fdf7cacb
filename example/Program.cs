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
using TaleWorlds.MountAndBlade;

namespace CampFollowers.Example
{
    public static class Program
    {
        /// <summary>
        /// Order matters here. Game.Start sets Campaign.Current and registers the behaviour's
        /// listeners, so the first Tick reaches them. Print also needs Campaign.Current to find
        /// Hero.MainHero.
        /// </summary>
        public static void Main()
        {
            Campaign campaign = CreateWorld();
            Game.Start(campaign, LoadSubModule());
            campaign.Tick(0.1f);
            Print(campaign);

            string line;
            // ReadLine gives null once standard input ends, which ends the loop and the program.
            while ((line = Console.ReadLine()) != null)
            {
                if (!Run(campaign, line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
                {
                    Console.WriteLine("That can't be done now.");
                }

                Print(campaign);
            }
        }

        public static MBSubModuleBase LoadSubModule()
        {
            // Takes the first SubModule under SubModules in the SubModule.xml beside the
            // executable. A missing element or attribute makes this chain throw.
            XElement subModule = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "SubModule.xml")).Root.Element("SubModules").Element("SubModule");
            Assembly assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, subModule.Element("DLLName").Attribute("value").Value));
            // The DLL is loaded from the same folder, and the class named by SubModuleClassType is
            // built with its parameterless constructor. A name the assembly lacks makes GetType
            // give null, and CreateInstance then throws.
            return (MBSubModuleBase)Activator.CreateInstance(assembly.GetType(subModule.Element("SubModuleClassType").Attribute("value").Value));
        }

        public static Campaign CreateWorld()
        {
            Campaign campaign = new Campaign();
            // Menus exist only once added here, because GetGameMenu gives null for any other id.
            campaign.GameMenuManager.AddGameMenu("join_encounter");
            campaign.GameMenuManager.AddGameMenu("join_siege_event");
            campaign.GameMenuManager.AddGameMenu("army_wait");

            ItemObject grain = new ItemObject("grain") { IsFood = true, IsTradeGood = true };
            CultureObject culture = new CultureObject();
            Clan lordClan = new Clan();
            MobileParty lordParty = new MobileParty { LeaderHero = new Hero { Culture = culture }, ActualClan = lordClan };
            // The lord's party leads its own army, and the main party joins that same army below,
            // so the main party is in an army led by another party.
            lordParty.Army = new Army { LeaderParty = lordParty };

            MobileParty mainParty = new MobileParty { LeaderHero = new Hero { Gold = 1000, Culture = culture }, ActualClan = new Clan(), Army = lordParty.Army };
            mainParty.MemberRoster.TotalManCount = 12;
            mainParty.ItemRoster.AddToCounts(new ItemObject("axe"), 1);
            // The same grain object is stocked in the town below. AddToCounts matches items by
            // reference, so grain sold to the town merges with its 20 in one entry.
            mainParty.ItemRoster.AddToCounts(grain, 5);
            campaign.MainParty = mainParty;

            // The lord's clan has no kingdom, so it is its own map faction. The town therefore
            // shares clan, faction and culture with the army's leader.
            Settlement town = new Settlement { Town = new Town(), OwnerClan = lordClan, Culture = culture };
            town.ItemRoster.AddToCounts(new ItemObject("sword"), 3);
            // Only the horse is marked as an animal, and only grain as food and trade good. The
            // sword, shield and axe carry no flags.
            town.ItemRoster.AddToCounts(new ItemObject("horse") { IsAnimal = true }, 2);
            town.ItemRoster.AddToCounts(grain, 20);
            town.ItemRoster.AddToCounts(new ItemObject("shield"), 2);
            campaign.Settlements.Add(town);
            return campaign;
        }

        /// <summary>
        /// Carries out one command; false when it can't be done now.
        /// </summary>
        private static bool Run(Campaign campaign, string[] words)
        {
            // number stays 0 when the last word is not an integer or the line is empty. A menu
            // number must be above 0, and MoveItem refuses 0.
            int.TryParse(words.LastOrDefault(), out int number);
            ItemRoster offer = InventoryManager.TradeRoster;
            ItemRoster party = campaign.MainParty.ItemRoster;
            // Three words, as in "buy shield 1", give the verb "buy". Any other count is matched
            // whole, as "day", "done" or "2", so a two-word "buy shield" matches nothing.
            string command = words.Length == 3 ? words[0] : string.Join(" ", words);
            // Each branch checks whether a trade screen is open. buy, sell and done work only on
            // the screen, while day and menu numbers work only off it.
            if (offer != null && command == "done")
            {
                InventoryManager.CloseScreen();
                // CloseScreen has already run the done callback, so this prints each town's stock
                // as that callback left it.
                Console.WriteLine("Town stock: " + string.Join("; ", campaign.Settlements.Where(s => s.IsTown).Select(s => Describe(s.ItemRoster))));
                return true;
            }

            if (offer != null && (command == "buy" || command == "sell"))
            {
                // buy moves from the offer to the party and sell the other way: "sell axe 1" calls
                // MoveItem(party, offer, "axe", 1).
                return command == "buy" ? InventoryManager.MoveItem(offer, party, words[1], number) : InventoryManager.MoveItem(party, offer, words[1], number);
            }

            if (offer == null && command == "day")
            {
                campaign.DailyTick();
                return true;
            }

            // Only options whose condition shows them get numbers, as in Print, so "1" is the
            // first visible option.
            List<GameMenuOption> shown = campaign.CurrentMenu?.MenuOptions.Where(option => option.Show() != null).ToList() ?? new List<GameMenuOption>();
            // command must be the number's own text, so "02" or "+2" parse to 2 but fail here.
            // Pick gives false for a greyed out option.
            return offer == null && command == number.ToString() && number > 0 && number <= shown.Count && shown[number - 1].Pick();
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
            // The count rises only for visible options, so hidden ones leave no gap in the
            // numbering.
            foreach (GameMenuOption option in campaign.CurrentMenu?.MenuOptions ?? new List<GameMenuOption>())
            {
                MenuCallbackArgs args = option.Show();
                if (args != null)
                {
                    // A greyed out option still takes a number, but picking it fails in Run.
                    Console.WriteLine(number++ + ". " + option.Text + (args.IsEnabled ? "" : " (greyed out)"));
                }
            }

            Console.WriteLine("Gold: " + Hero.MainHero.Gold + ", morale: " + campaign.MainParty.RecentEventsMorale);
        }

        public static string Describe(ItemRoster roster)
        {
            // Each entry prints as id xAmount in roster order, joined by ", ", as in "sword x3,
            // shield x2". An empty roster gives an empty string.
            return string.Join(", ", roster.Select(element => element.EquipmentElement.Item.StringId + " x" + element.Amount));
        }
    }
}
