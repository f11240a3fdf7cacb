/*
 * Adds an equipment trader to three army-related game menus and a paid morale option to the army
 * waiting menu, and lets the player trade against a town's stock from the field. A campaign tick
 * listener tries to register the options on every tick until all three menus have accepted them.
 * It then removes itself and reopens whichever of those menus fits the army leader's current
 * state. The trader gives the player a filtered copy of a town's roster and writes the player's
 * trades back into the real roster when the screen closes. A daily tick allows the morale purchase
 * again.
 */
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace CampFollowers
{
    internal class CampFollowersBehavior : CampaignBehaviorBase
    {
        /// <summary>
        /// Each flag becomes true once its menu has accepted the options. SyncData stores nothing,
        /// so a new behavior instance starts with all of them false.
        /// </summary>
        private bool encounterOptionAdded;
        private bool siegeOptionAdded;
        private bool armyWaitOptionsAdded;
        /// <summary>
        /// Set after a morale purchase and cleared by the daily tick, which allows one purchase per
        /// day.
        /// </summary>
        private bool comeBackLater;
        /// <summary>
        /// The option's condition computes this price and its consequence charges it, so the amount
        /// charged is the figure last shown.
        /// </summary>
        private int whoreAmount;

        public override void RegisterEvents()
        {
            CampaignEvents.TickEvent.AddNonSerializedListener(this, dt =>
            {
                if (!encounterOptionAdded)
                {
                    // If adding throws, the exception is swallowed and the flag stays false, so
                    // the next tick tries again.
                    try
                    {
                        MyMenuHelper.AddGameMenuOption("join_encounter", "equipment_trader", "Equipment Trader", EquipmentTraderOnConditionJoinMenus, EquipmentTrade, index: 0);

                        encounterOptionAdded = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!siegeOptionAdded)
                {
                    try
                    {
                        MyMenuHelper.AddGameMenuOption("join_siege_event", "equipment_trader", "Equipment Trader", EquipmentTraderOnConditionJoinMenus, EquipmentTrade, index: 0);

                        siegeOptionAdded = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!armyWaitOptionsAdded)
                {
                    try
                    {
                        MyMenuHelper.AddGameMenuOption("army_wait", "equipment_trader", "Equipment Trader", args =>
                        {
                            args.optionLeaveType = GameMenuOption.LeaveType.Trade;
                            return true;
                        }, EquipmentTrade, index: 0);

                        // Example: a party of 50 men costs 50 * 30 = 1500 gold, which the n0
                        // format shows as 1,500 in cultures that use comma separators. The option
                        // is disabled when the hero has less gold than that.
                        MyMenuHelper.AddGameMenuOption("army_wait", "whores", "Whores; 30 gold per man! ({WHORE_AMOUNT}{GOLD_ICON})", args => {

                            whoreAmount = MobileParty.MainParty.MemberRoster.TotalManCount * 30;

                            MBTextManager.SetTextVariable("WHORE_AMOUNT", new TextObject(whoreAmount.ToString("n0")));

                            args.optionLeaveType = GameMenuOption.LeaveType.Pillage;

                            args.IsEnabled = Hero.MainHero.Gold >= whoreAmount;

                            return true;
                        }, args => {

                            // Blocks a second purchase until the daily tick clears the flag, and
                            // no gold is taken.
                            if (comeBackLater)
                            {
                                MessageHelper.DisplayMessage("Come back later, the girls are a little tired now.");
                                return;
                            }

                            Hero.MainHero.Gold -= whoreAmount;

                            MobileParty.MainParty.RecentEventsMorale += 20;

                            MessageHelper.DisplayMessage("Bow chika bow wow! Your men feel more inspired now! (+20 Morale)");

                            comeBackLater = true;
                        }, index: 0);

                        armyWaitOptionsAdded = true;
                    }
                    catch (Exception)
                    {
                    }
                }

                // Until every menu has its options, the listener stays registered and the code
                // below does not run.
                if (!encounterOptionAdded || !siegeOptionAdded || !armyWaitOptionsAdded)
                {
                    return;
                }

                // The listener is removed before the menu switch below, so this part runs only
                // once.
                CampaignEvents.TickEvent.ClearListeners(this);

                Army playerArmy = MobileParty.MainParty.Army;
                // When the player is outside an army or leads it, the current menu is left
                // unchanged.
                if (playerArmy == null)
                {
                    return;
                }

                MobileParty armyLeaderParty = playerArmy.LeaderParty;

                if (armyLeaderParty == MobileParty.MainParty)
                {
                    return;
                }

                // A battle or raid is checked before a siege. With neither, the army waiting menu
                // opens.
                if (armyLeaderParty.MapEvent != null)
                {
                    // armyLeaderParty is involved in a map event (battle or raid)
                    GameMenu.SwitchToMenu("join_encounter");
                }
                else if (armyLeaderParty.SiegeEvent != null)
                {
                    // armyLeaderParty is involved in a Settlement Siege
                    GameMenu.SwitchToMenu("join_siege_event");
                }
                else
                {
                    GameMenu.SwitchToMenu("army_wait");
                }
            }
            );

            // Clears the once-per-day limit on the morale purchase.
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, () =>
            {
                comeBackLater = false;
            }
            );
        }

        /// <summary>
        /// Shows the trader in the encounter and siege menus only while the player is in an army,
        /// because EquipmentTrade reads the army's leader party.
        /// </summary>
        private bool EquipmentTraderOnConditionJoinMenus(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Trade;

            return MobileParty.MainParty.Army != null;
        }

        /// <summary>
        /// Opens a trade screen on a town's equipment while the player is away from it, then
        /// applies the player's purchases and sales to that town's real roster.
        /// </summary>
        private void EquipmentTrade(MenuCallbackArgs args)
        {
            MobileParty armyLeaderParty = MobileParty.MainParty.Army.LeaderParty;

            Hero armyLeader = armyLeaderParty.LeaderHero;

            // Fallback order: the first town owned by the leader's clan, then any town of the
            // leader's faction, then any town of the leader hero's culture, and last a random
            // settlement within 1000 units of the leader.
            Settlement town = Settlement.FindFirst(x => x.IsTown && x.OwnerClan == armyLeaderParty.ActualClan);
            if (town == null)
            {
                town = Settlement.FindFirst(x => x.IsTown && x.MapFaction == armyLeaderParty.MapFaction);
                if (town == null)
                {
                    town = Settlement.FindFirst(x => x.IsTown && x.Culture == armyLeader.Culture);
                    if (town == null)
                    {
                        town = Settlement.FindSettlementsAroundPosition(armyLeaderParty.Position2D, 1000f).GetRandomElementInefficiently();
                    }
                }
            }

            ItemRoster townItems = town.ItemRoster;

            // The player trades against this copy, so the kinds removed from it stay untouched in
            // the town.
            ItemRoster townItemsCopy = new ItemRoster(townItems);

            // Walking from the end keeps the indices of unvisited elements valid after each
            // Remove.
            for (int i = townItemsCopy.Count - 1; i > -1; i--)
            {
                ItemRosterElement item = townItemsCopy[i];
                ItemObject itemObject = item.EquipmentElement.Item;

                if (itemObject.IsAnimal || itemObject.IsTradeGood || itemObject.IsFood)
                {
                    townItemsCopy.Remove(item);
                }
            }

            // The closing callback reconciles the town roster with the copy the player changed.
            InventoryManager.OpenScreenAsTrade(townItemsCopy, town.Town, InventoryManager.InventoryCategoryType.None, () =>
            {
                // Matching is by item only. Example: the town has 5 swords and the player buys 2,
                // so the copy holds 3 and the town is set to 3. The town has 10 grain and the
                // player sells 4, so the copy holds 4 and the town ends with 14.
                for (int i = 0; i < townItems.Count; i++)
                {
                    ItemRosterElement item = townItems[i];
                    ItemObject itemObject = item.EquipmentElement.Item;

                    bool found = false;
                    foreach (ItemRosterElement copyItem in townItemsCopy)
                    {
                        if (item.EquipmentElement.Item == copyItem.EquipmentElement.Item)
                        {
                            // Excluded kinds are only in the copy when the player sold them, so
                            // that amount is added to the town's.
                            if (itemObject.IsAnimal ||
                                itemObject.IsTradeGood ||
                                itemObject.IsFood)
                            {
                                item.Amount += copyItem.Amount;
                            }
                            else if (item.Amount != copyItem.Amount)
                            {
                                item.Amount = copyItem.Amount;
                            }

                            found = true;
                            break;
                        }
                    }

                    // Equipment missing from the copy was bought out entirely, so the town's count
                    // drops to zero.
                    if (!found &&
                        !itemObject.IsAnimal &&
                        !itemObject.IsTradeGood &&
                        !itemObject.IsFood)
                    {
                        item.Amount = 0;
                    }

                    // The element was changed as a local variable, so it is stored back at the
                    // same index.
                    townItems[i] = item;
                }

                // Items the player sold that the town did not already stock are added with the
                // amount sold.
                foreach (ItemRosterElement item in townItemsCopy)
                {
                    bool found = false;
                    foreach (ItemRosterElement itemRosterElement in townItems)
                    {
                        if (item.EquipmentElement.Item == itemRosterElement.EquipmentElement.Item)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        townItems.AddToCounts(item.EquipmentElement.Item, item.Amount);
                    }
                }
            });
        }

        public override void SyncData(IDataStore dataStore)
        {
        }
    }
}
