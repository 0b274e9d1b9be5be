/*
 * Stands in for the game as host of a mod. It reads the module manifest, loads and starts the
 * module's assembly, then gives two party-leading heroes of one clan the skill values from the
 * command line. It prints their party size limits, the clan limits and the results of two clan
 * screen commands. LoadModule has to run first, or every later call reaches only the plain stub
 * bodies.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.SandBox.GameComponents;
using TaleWorlds.CampaignSystem.SandBox.GameComponents.Party;
using TaleWorlds.CampaignSystem.ViewModelCollection.ClanManagement.Categories;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace Example
{
    // Does the game's part: loads the module and drives the methods it patches.
    public static class Program
    {
        // Loads the dll that SubModule.xml names and calls its hooks, as the game does.
        public static void LoadModule()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            // Only the first SubModule entry is read, and a missing file or element throws instead
            // of loading nothing.
            var subModule = XDocument.Load(Path.Combine(dir, "SubModule.xml")).Root.Element("SubModules").Element("SubModule");
            var dll = Assembly.LoadFrom(Path.Combine(dir, subModule.Element("DLLName").Attribute("value").Value));
            // The true argument allows a non-public parameterless constructor.
            var module = Activator.CreateInstance(dll.GetType(subModule.Element("SubModuleClassType").Attribute("value").Value), true);
            foreach (var hook in new[] { "OnSubModuleLoad", "OnBeforeInitialModuleScreenSetAsRoot" })
            {
                // Looking the hook up on the base type and invoking it on the instance runs the
                // module's override, with the load hook before the screen hook.
                typeof(MBSubModuleBase).GetMethod(hook, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(module, null);
            }
        }

        private static void Main(string[] args)
        {
            LoadModule();
            var clan = new Clan();
            var heroes = new[] { new Hero { Clan = clan, IsPartyLeader = true }, new Hero { Clan = clan, IsPartyLeader = true } };
            // The first hero is main hero and clan leader. The loop's two runs therefore differ in
            // who is the player and in the lord's Leadership focus of 5.
            Hero.MainHero = heroes[0];
            clan.SetLeader(heroes[0]);
            var lord = heroes[1];
            lord.HeroDeveloper.SetFocus(DefaultSkills.Leadership, 5);
            foreach (var hero in heroes)
            {
                // args needs at least three integers for Leadership, Steward and Charm, in that
                // order; too few throws IndexOutOfRangeException and a non-number throws
                // FormatException.
                hero.SetSkillValue(DefaultSkills.Leadership, int.Parse(args[0]));
                hero.SetSkillValue(DefaultSkills.Steward, int.Parse(args[1]));
                hero.SetSkillValue(DefaultSkills.Charm, int.Parse(args[2]));
                var explanation = new StatExplainer();
                var limit = new DefaultPartySizeLimitModel().CalculateMobilePartyMemberSizeLimit(new MobileParty { LeaderHero = hero }, explanation);
                Console.WriteLine((hero == lord ? "Lord" : "Main hero") + "'s party size limit: " + limit);
                explanation.Lines.ForEach(line => Console.WriteLine("  " + line.Name + " +" + line.Value));
            }
            var clanTier = new DefaultClanTierModel();
            // Unpatched, tier 1 gives 1 + 3 = 4 companions and 1 / 2 + 1 = 1 party.
            Console.WriteLine("Companion limit: " + clanTier.GetCompanionLimitForTier(1) + ", clan party limit: " + clanTier.GetPartyLimitForTier(clan, 1));

            var screen = new ClanMembersVM { CurrentSelectedMember = new ClanLordItemVM(lord) };
            // Both commands act on CurrentSelectedMember, and the points refresh runs while the
            // lord is not yet the main hero.
            screen.ExecuteCommand("DoRefleshPoint", null);
            screen.ExecuteCommand("ExecuteBodySwap", null);
            Console.WriteLine("Lord's unspent focus points: " + lord.HeroDeveloper.UnspentFocusPoints + ", is main hero: " + (Hero.MainHero == lord) + ", is clan leader: " + (clan.Leader == lord));
        }
    }
}
