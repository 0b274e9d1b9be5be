/*
 * Checks, with xUnit and Harmony, what the loaded module changes in the stubbed game. At load it
 * expects a message and four patched methods. It also checks skill bonuses to party size with
 * matching explainer lines, main hero bonuses to clan limits, and a body swap and focus refresh
 * that prisoners don't get.
 */
using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.SandBox.GameComponents;
using TaleWorlds.CampaignSystem.SandBox.GameComponents.Party;
using TaleWorlds.CampaignSystem.ViewModelCollection.ClanManagement.Categories;
using TaleWorlds.Core;
using Xunit;

namespace Tests
{
    // Hero.MainHero is shared, so the tests stay in one class, run in sequence.
    public class WalkInTests
    {
        private static readonly StringWriter Shown = new StringWriter();

        // The mod is loaded once, as the game does.
        static WalkInTests()
        {
            var console = Console.Out;
            // Output goes to Shown only while the module loads, so later output stays out of the
            // captured text.
            Console.SetOut(Shown);
            Example.Program.LoadModule();
            Console.SetOut(console);
        }

        private static Hero HeroWith(int skillValue, bool isPrisoner = false)
        {
            var hero = new Hero { Clan = new Clan(), IsPartyLeader = true, IsPrisoner = isPrisoner };
            foreach (var skill in DefaultSkills.GetAllSkills())
            {
                hero.SetSkillValue(skill, skillValue);
            }
            // This gives one positive and one negative focus, and the refresh test expects only
            // the positive 3 back.
            hero.HeroDeveloper.SetFocus(DefaultSkills.Leadership, 3);
            hero.HeroDeveloper.SetFocus(DefaultSkills.Charm, -4);
            return hero;
        }

        private static void Send(string command, Hero member)
        {
            // The stub's ClanMembersVM has no public method named after either command, so the
            // dispatch alone does nothing. Any effect the tests see comes from the loaded module.
            new ClanMembersVM { CurrentSelectedMember = new ClanLordItemVM(member) }.ExecuteCommand(command, null);
        }

        [Fact]
        public void LoadingShowsMessageAndAppliesPatches()
        {
            Assert.Contains("Initialising walkin", Shown.ToString());
            Assert.Equal(4, Harmony.GetAllPatchedMethods().Count());
        }

        [Fact]
        public void PartySizeAddsSkillBonusesWithTooltipLines()
        {
            var model = new DefaultPartySizeLimitModel();
            var lord = new StatExplainer();
            Hero.MainHero = HeroWith(75);
            // A lord who is not the main hero, with every skill at 75, gets base 100 plus bonuses
            // of 120, 68 and 23, one explainer line each.
            Assert.Equal(100 + 120 + 68 + 23, model.CalculateMobilePartyMemberSizeLimit(new MobileParty { LeaderHero = HeroWith(75) }, lord));
            Assert.Equal(new[] { 120f, 68f, 23f }, lord.Lines.Select(l => l.Value));
            // The main hero with the same skills gets 53, 30 and 12, and leaving out the explainer
            // must still work.
            Assert.Equal(100 + 53 + 30 + 12, model.CalculateMobilePartyMemberSizeLimit(new MobileParty { LeaderHero = Hero.MainHero }));
            Assert.Equal(100, model.CalculateMobilePartyMemberSizeLimit(new MobileParty(), new StatExplainer()));
            var noSkills = new StatExplainer();
            // Skills of 0 must add no lines at all, not lines with a value of zero.
            model.CalculateMobilePartyMemberSizeLimit(new MobileParty { LeaderHero = HeroWith(0) }, noSkills);
            Assert.Empty(noSkills.Lines);
        }

        [Fact]
        public void ClanLimitsAddMainHeroBonuses()
        {
            var model = new DefaultClanTierModel();
            Hero.MainHero = HeroWith(75);
            // The stub's tier 0 gives 3 companions, and a main hero with skills at 75 should add
            // 15.
            Assert.Equal(3 + 15, model.GetCompanionLimitForTier(0));
            Hero.MainHero = HeroWith(100);
            // The stub's tier 0 gives 0 / 2 + 1 = 1 party, and the main hero's clan with skills at
            // 100 expects 3 and 4 more.
            Assert.Equal(1 + 3 + 4, model.GetPartyLimitForTier(Hero.MainHero.Clan, 0));
            // A clan that isn't the main hero's keeps the stub's 1.
            Assert.Equal(1, model.GetPartyLimitForTier(new Clan(), 0));
        }

        [Fact]
        public void BodySwapTakesOverPartyLeaderButNotPrisoner()
        {
            var prisoner = HeroWith(0, true);
            Send("ExecuteBodySwap", prisoner);
            // Hero.MainHero holds whatever earlier tests left there, so this checks only that the
            // prisoner didn't take it.
            Assert.NotSame(prisoner, Hero.MainHero);
            var member = HeroWith(0);
            Send("ExecuteBodySwap", member);
            Assert.Same(member, Hero.MainHero);
            // HeroWith gives the member a clan of its own, so that clan's leadership should pass
            // to it.
            Assert.Same(member, member.Clan.Leader);
        }

        [Fact]
        public void RefleshPointRefundsPositiveFocusButNotForPrisoner()
        {
            var member = HeroWith(0);
            Send("DoRefleshPoint", member);
            Assert.Equal(3, member.HeroDeveloper.UnspentFocusPoints);
            Assert.Equal(0, member.HeroDeveloper.GetFocus(DefaultSkills.Leadership));
            var prisoner = HeroWith(0, true);
            Send("DoRefleshPoint", prisoner);
            Assert.Equal(0, prisoner.HeroDeveloper.UnspentFocusPoints);
            Assert.Equal(3, prisoner.HeroDeveloper.GetFocus(DefaultSkills.Leadership));
        }

        [Fact]
        public void ReAttHeroRefundsEveryAttribute()
        {
            var hero = HeroWith(0);
            hero.SetAttributeValue(CharacterAttributesEnum.Vigor, 2);
            hero.SetAttributeValue(CharacterAttributesEnum.Intelligence, 3);
            // Called directly rather than through the screen: 2 Vigor plus 3 Intelligence should
            // come back as 5 unspent points.
            WalkIn.Patch.ReAttHero(hero);
            Assert.Equal(5, hero.HeroDeveloper.UnspentAttributePoints);
            Assert.Equal(0, hero.GetAttributeValue(CharacterAttributesEnum.Vigor) + hero.GetAttributeValue(CharacterAttributesEnum.Intelligence));
        }
    }
}
