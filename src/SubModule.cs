/*
 * Harmony patches applied at module load change several game-model results and intercept
 * clan-screen commands. Postfixes run after the original model methods and add amounts derived
 * from hero skills (Leadership, Steward, Charm) to the returned limit through the ref __result
 * parameter. A prefix on ViewModel.ExecuteCommand checks the command name and can swap the player
 * character or refund focus points before the original command runs. No state is shared between
 * the patches; each reads the heroes it needs when the game calls it.
 */
using HarmonyLib;
using System;
using TaleWorlds.MountAndBlade;
using TaleWorlds.Core;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.SandBox.GameComponents.Party;
using TaleWorlds.CampaignSystem.ViewModelCollection.ClanManagement.Categories;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Library;
using TaleWorlds.CampaignSystem.SandBox.GameComponents;

namespace WalkIn
{
    internal class WalkIn_SubModule : MBSubModuleBase
    {
        protected override void OnSubModuleLoad()
        {
            try
            {
                // PatchAll applies every class in this assembly that carries a HarmonyPatch
                // attribute; any exception there is shown in game as a message instead of stopping
                // the load.
                base.OnSubModuleLoad();
                var harmony = new Harmony("mod.walkin.zalvito");
                harmony.PatchAll();
            }
            catch (Exception)
            {
                InformationManager.DisplayMessage(new InformationMessage("Error Initialising walkin"));

            }
        }

        protected override void OnBeforeInitialModuleScreenSetAsRoot()
        {
            base.OnBeforeInitialModuleScreenSetAsRoot();
            InformationManager.DisplayMessage(new InformationMessage("Initialising walkin"));
        }
    }

    [HarmonyPatch(typeof(DefaultPartySizeLimitModel), nameof(DefaultPartySizeLimitModel.CalculateMobilePartyMemberSizeLimit))]
    class WalkIn_party_size_patch
    {
        /// <summary>
        /// Runs after the original party size calculation and adds to its result. Parties with no
        /// leader hero are left unchanged. The two branches cannot both run, because the leader is
        /// either the main hero or not.
        /// </summary>
        public static void Postfix(MobileParty party, StatExplainer explanation, ref int __result)
        {
            if (party.LeaderHero != null && party.LeaderHero != Hero.MainHero)
            {
                // Each bonus is rounded up, e.g. Leadership 61 gives 61 × 1.6 = 97.6, so 98 extra
                // slots.
                var leadership = (int)Math.Ceiling(party.LeaderHero.GetSkillValue(DefaultSkills.Leadership) * 1.6);
                __result += leadership;
                // A line is added to the breakdown only when one is requested and the bonus is
                // positive.
                if (explanation != null && leadership > 0)
                    explanation.AddLine("统御加成", leadership, StatExplainer.OperationType.Add);
                var stew = (int)Math.Ceiling(party.LeaderHero.GetSkillValue(DefaultSkills.Steward) * 0.9);
                __result += stew;
                if (explanation != null && stew > 0)
                    explanation.AddLine("管理加成", stew, StatExplainer.OperationType.Add);
                var charm = (int)Math.Ceiling(party.LeaderHero.GetSkillValue(DefaultSkills.Charm) * 0.3);
                __result += charm;
                if (explanation != null && charm > 0)
                    explanation.AddLine("魅力加成", charm, StatExplainer.OperationType.Add);
            }
            // The player's own party gets smaller factors, e.g. Leadership 61 gives 61 × 0.7 =
            // 42.7, so 43.
            if (party.LeaderHero != null && party.LeaderHero == Hero.MainHero)
            {
                var leadership = (int)Math.Ceiling(party.LeaderHero.GetSkillValue(DefaultSkills.Leadership) * 0.7);
                __result += leadership;
                if (explanation != null && leadership > 0)
                    explanation.AddLine("统御加成", leadership, StatExplainer.OperationType.Add);
                var stew = (int)Math.Ceiling(party.LeaderHero.GetSkillValue(DefaultSkills.Steward) * 0.4);
                __result += stew;
                if (explanation != null && stew > 0)
                    explanation.AddLine("管理加成", stew, StatExplainer.OperationType.Add);
                var charm = (int)Math.Ceiling(party.LeaderHero.GetSkillValue(DefaultSkills.Charm) * 0.15);
                __result += charm;
                if (explanation != null && charm > 0)
                    explanation.AddLine("魅力加成", charm, StatExplainer.OperationType.Add);
            }
        }

    }

    [HarmonyPatch(typeof(ViewModel), "ExecuteCommand")]
    public class Patch
    {
        /// <summary>
        /// Always returns true, so the original ExecuteCommand still runs after this code.
        /// </summary>
        public static bool Prefix(ViewModel __instance, ref string commandName)
        {
            ClanMembersVM clm = __instance as ClanMembersVM;
            // The body swap happens only if the selected hero leads a party and is not a prisoner.
            // The player character changes first, then that hero is made leader of its clan.
            if (commandName == "ExecuteBodySwap" && clm.CurrentSelectedMember.GetHero().IsPartyLeader)
            { 
                if(!clm.CurrentSelectedMember.GetHero().IsPrisoner)
                {
                    ChangePlayerCharacterAction.Apply(clm.CurrentSelectedMember.GetHero());
                    clm.CurrentSelectedMember.GetHero().Clan.SetLeader(clm.CurrentSelectedMember.GetHero());
                }
            }
            if (commandName == "DoRefleshPoint" && !clm.CurrentSelectedMember.GetHero().IsPrisoner) 
            {
                RefocusHero(clm.CurrentSelectedMember.GetHero());
            }
            
            return true;
        }

        /// <summary>
        /// Adds up every positive focus value across all skills, e.g. 2, 1 and 5 give 8. It adds
        /// that sum, clamped to 0–999, to the unspent focus points, then clears the focuses, so the
        /// sum is taken before clearing.
        /// </summary>
        public static void RefocusHero(Hero hero)
        {
            int points = 0;
            foreach (SkillObject skill in DefaultSkills.GetAllSkills())
            {
                int focus = hero.HeroDeveloper.GetFocus(skill);
                if (focus > 0)
                    points += focus;
            }
            hero.HeroDeveloper.UnspentFocusPoints += MBMath.ClampInt(points, 0, 999);
            hero.HeroDeveloper.ClearFocuses();
        }

        /// <summary>
        /// For each attribute from Vigor up to NumCharacterAttributes, it adds the current value to
        /// a total and sets the attribute to 0. The total, clamped to 0–999, becomes unspent
        /// attribute points.
        /// </summary>
        public static void ReAttHero(Hero hero)
        {
            int points = 0;
            for (CharacterAttributesEnum attr = CharacterAttributesEnum.Vigor; attr < CharacterAttributesEnum.NumCharacterAttributes; attr++)
            {
                points += hero.GetAttributeValue(attr);
                hero.SetAttributeValue(attr, 0);
            }
            hero.HeroDeveloper.UnspentAttributePoints += MBMath.ClampInt(points, 0, 999);
        }
    }

    [HarmonyPatch(typeof(DefaultClanTierModel), nameof(DefaultClanTierModel.GetCompanionLimitForTier))]
    class WalkIn_CompanionLimit_patch
    {
        /// <summary>
        /// Always uses the main hero's Charm, whichever clan is asked about, e.g. Charm 51 gives
        /// 10.2, rounded up to 11 extra companions.
        /// </summary>
        public static void Postfix(ref int __result)
        {
            var charm = (int)Math.Ceiling(Hero.MainHero.GetSkillValue(DefaultSkills.Charm) * 0.2);
            __result += charm;
        }

    }

    [HarmonyPatch(typeof(DefaultClanTierModel), nameof(DefaultClanTierModel.GetPartyLimitForTier))]
    class WalkIn_Clan_party_Limit_patch
    {
        public static void Postfix(Clan clan, ref int __result)
        {
            // Only the player's clan gets the bonus. For Leadership 100 and Steward 100 it gets
            // ceil(2.5) + ceil(3.334) = 3 + 4 = 7 extra parties.
            if (clan != Hero.MainHero.Clan)
                return;
            var leadership = (int)Math.Ceiling(Hero.MainHero.GetSkillValue(DefaultSkills.Leadership) * 0.025);
            var stew = (int)Math.Ceiling(Hero.MainHero.GetSkillValue(DefaultSkills.Steward) * 0.03334);
            __result += leadership;
            __result += stew;
        }

    }
}
