// Stand-in for the game's TaleWorlds.* assemblies, a host that can't run here: only the types and
// members that the mod calls, with plain behaviour.
using System;
using System.Collections.Generic;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnSubModuleLoad() { }
        protected internal virtual void OnBeforeInitialModuleScreenSetAsRoot() { }
    }
}

namespace TaleWorlds.Library
{
    public class InformationMessage
    {
        public InformationMessage(string information) => Information = information;

        public string Information { get; }
    }

    public static class InformationManager
    {
        // The console is the game's message log here.
        public static void DisplayMessage(InformationMessage message) => Console.WriteLine(message.Information);
    }

    public static class MBMath
    {
        public static int ClampInt(int value, int minValue, int maxValue) => Math.Min(Math.Max(value, minValue), maxValue);
    }

    public class ViewModel
    {
        // The UI's command dispatch: calls the public method of that name.
        public virtual void ExecuteCommand(string commandName, object[] parameters) => GetType().GetMethod(commandName)?.Invoke(this, parameters);
    }
}

namespace TaleWorlds.Core
{
    public class SkillObject { }

    public static class DefaultSkills
    {
        public static readonly SkillObject Leadership = new SkillObject(), Steward = new SkillObject(), Charm = new SkillObject();

        public static IEnumerable<SkillObject> GetAllSkills() => new[] { Leadership, Steward, Charm };
    }

    public enum CharacterAttributesEnum { Vigor, Control, Endurance, Cunning, Social, Intelligence, NumCharacterAttributes }
}

namespace TaleWorlds.CampaignSystem
{
    public class Hero
    {
        private readonly Dictionary<SkillObject, int> skills = new Dictionary<SkillObject, int>();
        private readonly int[] attributes = new int[(int)CharacterAttributesEnum.NumCharacterAttributes];

        public static Hero MainHero { get; set; }
        public Clan Clan { get; set; }
        public bool IsPrisoner { get; set; }
        public bool IsPartyLeader { get; set; }
        public HeroDeveloper HeroDeveloper { get; } = new HeroDeveloper();

        public int GetSkillValue(SkillObject skill) => skills.TryGetValue(skill, out var value) ? value : 0;
        public void SetSkillValue(SkillObject skill, int value) => skills[skill] = value;
        public int GetAttributeValue(CharacterAttributesEnum attribute) => attributes[(int)attribute];
        public void SetAttributeValue(CharacterAttributesEnum attribute, int value) => attributes[(int)attribute] = value;
    }

    public class HeroDeveloper
    {
        private readonly Dictionary<SkillObject, int> focus = new Dictionary<SkillObject, int>();

        public int UnspentFocusPoints { get; set; }
        public int UnspentAttributePoints { get; set; }

        public int GetFocus(SkillObject skill) => focus.TryGetValue(skill, out var value) ? value : 0;
        public void SetFocus(SkillObject skill, int value) => focus[skill] = value;
        public void ClearFocuses() => focus.Clear();
    }

    public class Clan
    {
        public Hero Leader { get; private set; }

        public void SetLeader(Hero leader) => Leader = leader;
    }

    public class MobileParty
    {
        public Hero LeaderHero { get; set; }
    }

    public class StatExplainer
    {
        public enum OperationType { Add }

        public List<(string Name, float Value)> Lines { get; } = new List<(string, float)>();

        public void AddLine(string name, float value, OperationType operation) => Lines.Add((name, value));
    }
}

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class ChangePlayerCharacterAction
    {
        public static void Apply(Hero hero) => Hero.MainHero = hero;
    }
}

// The game's models are virtual, so the runtime does not inline them past a patch.
namespace TaleWorlds.CampaignSystem.SandBox.GameComponents.Party
{
    public class DefaultPartySizeLimitModel
    {
        /// <summary>
        /// This stub returns a fixed 100 and ignores both arguments, unlike the game's model, which
        /// works the limit out from the party.
        /// </summary>
        public virtual int CalculateMobilePartyMemberSizeLimit(MobileParty party, StatExplainer explanation = null) => 100;
    }
}

namespace TaleWorlds.CampaignSystem.SandBox.GameComponents
{
    public class DefaultClanTierModel
    {
        public virtual int GetCompanionLimitForTier(int clanTier) => clanTier + 3;
        public virtual int GetPartyLimitForTier(Clan clan, int clanTier) => clanTier / 2 + 1;
    }
}

namespace TaleWorlds.CampaignSystem.ViewModelCollection.ClanManagement.Categories
{
    public class ClanMembersVM : ViewModel
    {
        public ClanLordItemVM CurrentSelectedMember { get; set; }
    }

    public class ClanLordItemVM
    {
        private readonly Hero hero;

        public ClanLordItemVM(Hero hero) => this.hero = hero;

        public Hero GetHero() => hero;
    }
}
