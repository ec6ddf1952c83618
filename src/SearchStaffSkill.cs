namespace LanreBex {
    /// <summary>
    /// Skill and level numbers MaterialManager checks, named; each is cast to int.
    /// </summary>
    public sealed class SearchStaffSkill {
        /// <summary>Skill numbers (StaffManager.skillMasters) of the coin bonuses.</summary>
        public enum CommonSkillId {
            COIN5 = 3,
            COIN10 = 4,
        }

        /// <summary>Skill numbers of staff 2's power bonuses.</summary>
        public enum ShogunSkillId {
            POWER5 = 9,
            POWER10 = 10,
        }

        /// <summary>Shrine levels that bound the bird's reward time.</summary>
        public enum JinjaLevelId {
            HOOH8 = 8,
            HOOH9 = 9,
        }
    }
}
