/*
 * Holds the game's on-screen strings for three languages in parallel arrays and hands them out by
 * numeric position. Init fills textsList so that the LANG_NONE and LANG_EN slots both point at
 * enTexts, LANG_CN at cnTexts and LANG_JP at jpTexts. It then records the chosen language through
 * SetLang. Get reads the requested position from the array for selectedLang and returns an empty
 * string when the position lies past that array's end. The INDEX_ constants are the only link
 * between callers and entries, and all state is static, so one language applies to every caller at
 * a time.
 */
namespace LanreBex
{
    /// <summary>
    /// Every member is static, so the class is used only through its type name and holds no
    /// per-instance state; sealing it keeps that shape fixed.
    /// </summary>
    public sealed class TextManager
    {
        /// <summary>
        /// Counts the real languages only; textsList is sized LANG_NUM + 1 = 4 so that each LANG_
        /// value from 0 to 3 can index it directly, with slot 0 kept for LANG_NONE. Adding a fourth
        /// language means raising this count, or its id would fall outside textsList and Get would
        /// throw IndexOutOfRangeException.
        /// </summary>
        public const int LANG_NUM = 3;

        /// <summary>
        /// Means no language has been chosen: it is the starting value of selectedLang and the
        /// default argument of Init, which replaces it with LANG_CN. Its textsList slot still
        /// points at enTexts once Init has run, so a direct SetLang(LANG_NONE) reads English.
        /// </summary>
        public const int LANG_NONE = 0;
        /// <summary>
        /// These values are slot numbers in textsList, not culture codes. The binding to arrays
        /// happens only in Init (1 to enTexts, 2 to cnTexts, 3 to jpTexts), independent of the
        /// order in which the arrays are declared below.
        /// </summary>
        public const int LANG_EN = 1;
        public const int LANG_CN = 2;
        public const int LANG_JP = 3;

        /// <summary>
        /// Positions into each language array, running without gaps from 0 to 339. An entry's
        /// position is fixed only by where it sits in the array initializer, so inserting or
        /// removing one line shifts every later entry and silently mismatches every later constant.
        /// A new string has to be appended at the same position in all three arrays, with a
        /// matching constant.
        /// </summary>
        public const int INDEX_PUT_MAX_N = 0;
        public const int INDEX_PUT_MAX_R = 1;
        public const int INDEX_PUT_MAX_SR = 2;
        /// <summary>
        /// The caps shown in entries 0 to 3 are literals joined into the text with + when the
        /// static arrays are initialised. Nothing here reads them from elsewhere, so changing a cap
        /// means editing the literal in each of the three arrays.
        /// </summary>
        public const int INDEX_PUT_MAX_SSR = 3;
        /// <summary>
        /// This and INDEX_WORKER_MAX_2 (266) are two wordings of the same no-free-carpenter
        /// refusal. Entry 4 goes on to offer finishing work with diamonds, while 266 asks the
        /// player to free a carpenter working on another map; the caller picks one by index.
        /// </summary>
        public const int INDEX_WORKER_MAX = 4;
        public const int INDEX_OK = 5;
        public const int INDEX_CANCEL = 6;
        public const int INDEX_YES = 7;
        public const int INDEX_NO = 8;
        public const int INDEX_WISH = 9;
        public const int INDEX_NOTHANKS = 10;
        /// <summary>
        /// Entries 11 to 13 are tag fragments, not whole messages: 11 leaves a color tag open, 12
        /// closes it and opens another, and 13 only closes. They read correctly only when joined in
        /// order with numbers between them. For example, required 500 and held 120 gives Get(11) +
        /// 500 + Get(12) + 120 + Get(13), which has balanced tags. Entries 14 to 16 and 19 to 21
        /// follow the same three-part layout.
        /// </summary>
        public const int INDEX_SHORT_COIN_0 = 11;
        public const int INDEX_SHORT_COIN_1 = 12;
        public const int INDEX_SHORT_COIN_2 = 13;
        public const int INDEX_SHORT_PRAYER_0 = 14;
        public const int INDEX_SHORT_PRAYER_1 = 15;
        public const int INDEX_SHORT_PRAYER_2 = 16;
        /// <summary>
        /// Entries 17 and 18 carry no amounts, unlike the three-part shortage messages around them:
        /// 17 is a yes/no question about spending diamonds to finish at once, and 18 is the
        /// diamond-shortage prompt offering a purchase.
        /// </summary>
        public const int INDEX_WORKING_TIME = 17;
        public const int INDEX_SHORT_DIAMOND = 18;
        public const int INDEX_SHORT_ORB_0 = 19;
        public const int INDEX_SHORT_ORB_1 = 20;
        public const int INDEX_SHORT_ORB_2 = 21;
        public const int INDEX_USE_ORB = 22;

        /// <summary>
        /// Names block 23 to 36. Entry 23 is a bare " - " placeholder, and the same placeholder
        /// text also fills 66, 67, 87 and 88, so an empty-looking label does not by itself show
        /// which constant was used.
        /// </summary>
        public const int INDEX_NAME_NONE = 23;
        public const int INDEX_NAME_HONGU = 24;
        public const int INDEX_NAME_KANNUSHI = 25;
        public const int INDEX_NAME_MIKO = 26;
        public const int INDEX_NAME_DOG = 27;
        /// <summary>
        /// Entries 42 and 43 wrap a level number on both sides, and the split differs by language.
        /// For level 10, jpTexts gives "Lv." + 10 + "で解放", while enTexts gives "Unlock Lv." + 10 +
        /// "" because its 43 is empty. Callers must always append both parts so each language keeps
        /// its own word order; 50/51 and 182/183 are built the same way.
        /// </summary>
        public const int INDEX_NAME_SAMURAI = 28;
        public const int INDEX_NAME_MACHIMUSUME = 29;
        public const int INDEX_NAME_SHONIN = 30;
        public const int INDEX_NAME_YUJO = 31;
        public const int INDEX_NAME_CAT = 32;
        /// <summary>
        /// Unlike the shortage fragments, entry 47 opens and closes its own green color tag, and
        /// 46, 48 and 49 are plain prefixes. Each can be followed by its value alone without a
        /// closing fragment.
        /// </summary>
        public const int INDEX_NAME_TORII = 33;
        public const int INDEX_NAME_OHTORII = 34;
        public const int INDEX_NAME_ENEMY_1 = 35;
        public const int INDEX_NAME_ENEMY_2 = 36;
        public const int INDEX_SAVING = 37;
        /// <summary>
        /// Entry 52 opens an orange color tag that only entry 53 closes, with the skill number
        /// placed between them. For slot 1 that gives "&lt;color=#E88927&gt;スキル" + 1 + ":
        /// &lt;/color&gt;". Using 52 without 53 leaves the tag unclosed for the rest of the label.
        /// </summary>
        public const int INDEX_LOADING = 38;
        public const int INDEX_STAFF_LOCK = 39;
        /// <summary>
        /// Skill strings come in name/note pairs, with the note always at name index + 1: 54/55
        /// through 64/65 here, and later 134/135, 290/291, 298/299, 300/301 and 302/303. Each note
        /// repeats the name in brackets and states its own timing or percentage as literal text, so
        /// a balance change has to be edited in the notes too.
        /// </summary>
        public const int INDEX_BTN_PUT = 40;
        public const int INDEX_BTN_LEVELUP = 41;
        public const int INDEX_BTN_LOCK_LV_1 = 42;
        public const int INDEX_BTN_LOCK_LV_2 = 43;
        public const int INDEX_BTN_LOCK_EVENT = 44;
        public const int INDEX_STAFF_MAX_LEVEL = 45;
        public const int INDEX_TITLE_NAME = 46;
        public const int INDEX_TITLE_MAX_LEVEL = 47;
        public const int INDEX_TITLE_LEVEL = 48;
        public const int INDEX_TITLE_ADD_PRAYER = 49;
        public const int INDEX_TITLE_SKILL_UNLOCK_1 = 50;
        public const int INDEX_TITLE_SKILL_UNLOCK_2 = 51;
        public const int INDEX_TITLE_SKILL_1 = 52;
        public const int INDEX_TITLE_SKILL_2 = 53;
        /// <summary>
        /// Building names 68 to 84. Entries 70 and 71 hold identical text in every array, as do 77
        /// and 82, so only the index, not the displayed name, tells those buildings apart.
        /// </summary>
        public const int INDEX_SKILL_NAME_SHINBA = 54;
        public const int INDEX_SKILL_NOTE_SHINBA = 55;
        public const int INDEX_SKILL_NAME_SHINTO = 56;
        public const int INDEX_SKILL_NOTE_SHINTO = 57;
        public const int INDEX_SKILL_NAME_HONGU_UP = 58;
        public const int INDEX_SKILL_NOTE_HONGU_UP = 59;
        public const int INDEX_SKILL_NAME_HONGU_UP_B = 60;
        public const int INDEX_SKILL_NOTE_HONGU_UP_B = 61;
        public const int INDEX_SKILL_NAME_HONGU_UP_S = 62;
        public const int INDEX_SKILL_NOTE_HONGU_UP_S = 63;
        public const int INDEX_SKILL_NAME_ADD_WORKER = 64;
        public const int INDEX_SKILL_NOTE_ADD_WORKER = 65;
        public const int INDEX_SKILL_NAME_NONE = 66;
        public const int INDEX_SKILL_NOTE_NONE = 67;
        public const int INDEX_NAME_GOSHINBOKU = 68;
        public const int INDEX_NAME_GOSHINSEKI = 69;
        public const int INDEX_NAME_CHOZUYA = 70;
        /// <summary>
        /// Entries 85 and 86 are label prefixes that end in ": " and expect the value to be
        /// appended directly after them.
        /// </summary>
        public const int INDEX_NAME_CHOZUYA2 = 71;
        public const int INDEX_NAME_KAGURADEN = 72;
        public const int INDEX_NAME_KAGURADEN2 = 73;
        public const int INDEX_NAME_SHAMUSHO = 74;
        /// <summary>
        /// Character notes follow a different order from the names: 91 (YUJO) comes before 92
        /// (SHONIN), while the names have SHONIN at 30 and YUJO at 31. So a note cannot be found by
        /// adding a fixed offset to a name index; the named constant has to be used.
        /// </summary>
        public const int INDEX_NAME_EMAKAKE = 75;
        public const int INDEX_NAME_ZUISHINMON = 76;
        public const int INDEX_NAME_SHINMON = 77;
        public const int INDEX_NAME_SANJUNOTO = 78;
        public const int INDEX_NAME_CHAYA = 79;
        public const int INDEX_NAME_MASSHA = 80;
        public const int INDEX_NAME_SESSHA = 81;
        public const int INDEX_NAME_TYUMON = 82;
        public const int INDEX_NAME_OMIKUJIYA = 83;
        public const int INDEX_NAME_DAISHINMON = 84;
        public const int INDEX_TITLE_POWER = 85;
        public const int INDEX_TITLE_ADD_COIN = 86;
        /// <summary>
        /// Entry 101 is a single explanation of the nature bonus placed between the decoration
        /// names and the tree names. It is not a per-item note, so no name/note pairing applies to
        /// 95 to 100 or 102 to 118.
        /// </summary>
        public const int INDEX_NUMBER_NONE = 87;
        public const int INDEX_NOTE_NONE = 88;
        public const int INDEX_NOTE_SAMURAI = 89;
        public const int INDEX_NOTE_MACHIMUSUME = 90;
        public const int INDEX_NOTE_YUJO = 91;
        public const int INDEX_NOTE_SHONIN = 92;
        public const int INDEX_NOTE_ENEMY_1 = 93;
        public const int INDEX_NOTE_ENEMY_2 = 94;

        public const int INDEX_NAME_KOMAINU = 95;
        public const int INDEX_NAME_OINARISAN = 96;
        public const int INDEX_NAME_AKADORO = 97;
        public const int INDEX_NAME_ISHIDORO = 98;
        public const int INDEX_NAME_SHISHIODOSHI = 99;
        public const int INDEX_NAME_TATEFUDA = 100;
        public const int INDEX_NOTE_NATURE_BONUS = 101;
        /// <summary>
        /// The twelve tree names are consecutive, so INDEX_NAME_TREE_1 + k for k from 0 to 11
        /// reaches INDEX_NAME_TREE_12 (113). Adding 12 lands on the bushes entry instead, and 115
        /// to 118 are the four flowers.
        /// </summary>
        public const int INDEX_NAME_TREE_1 = 102;
        public const int INDEX_NAME_TREE_2 = 103;
        public const int INDEX_NAME_TREE_3 = 104;
        public const int INDEX_NAME_TREE_4 = 105;
        public const int INDEX_NAME_TREE_5 = 106;
        public const int INDEX_NAME_TREE_6 = 107;
        public const int INDEX_NAME_TREE_7 = 108;
        public const int INDEX_NAME_TREE_8 = 109;
        public const int INDEX_NAME_TREE_9 = 110;
        public const int INDEX_NAME_TREE_10 = 111;
        public const int INDEX_NAME_TREE_11 = 112;
        public const int INDEX_NAME_TREE_12 = 113;
        public const int INDEX_NAME_BUSHES = 114;
        public const int INDEX_NAME_FLOWER_1 = 115;
        public const int INDEX_NAME_FLOWER_2 = 116;
        public const int INDEX_NAME_FLOWER_3 = 117;
        public const int INDEX_NAME_FLOWER_4 = 118;
        /// <summary>
        /// From here to 145 the entries alternate name and note for the entrance, the walk
        /// destination and the four water sources. Each note is at its name index + 1, for example
        /// 127 and 128 for the third source.
        /// </summary>
        public const int INDEX_NAME_ENTER = 119;
        public const int INDEX_NOTE_ENTER = 120;
        public const int INDEX_NAME_SANPO = 121;
        public const int INDEX_NOTE_SANPO = 122;
        public const int INDEX_NAME_WATER_SRC_1 = 123;
        public const int INDEX_NOTE_WATER_SRC_1 = 124;
        public const int INDEX_NAME_WATER_SRC_2 = 125;
        public const int INDEX_NOTE_WATER_SRC_2 = 126;
        public const int INDEX_NAME_WATER_SRC_3 = 127;
        public const int INDEX_NOTE_WATER_SRC_3 = 128;
        public const int INDEX_NAME_WATER_SRC_4 = 129;
        public const int INDEX_NOTE_WATER_SRC_4 = 130;

        /// <summary>
        /// The three defeat messages are consecutive and differ only in their hint, so
        /// INDEX_DEFEAT_1 + k for k from 0 to 2 selects one. Any k of 3 or more reaches the skill
        /// entries instead.
        /// </summary>
        public const int INDEX_DEFEAT_1 = 131;
        public const int INDEX_DEFEAT_2 = 132;
        public const int INDEX_DEFEAT_3 = 133;
        public const int INDEX_SKILL_NAME_HOE = 134;
        public const int INDEX_SKILL_NOTE_HOE = 135;
        public const int INDEX_NAME_SHINBA = 136;
        public const int INDEX_NAME_HOOH = 137;
        public const int INDEX_NAME_SHINTO = 138;
        /// <summary>
        /// Entries 145 to 149 are fragments like the shortage messages: 145 opens a color tag that
        /// 146 closes, so a count goes between them. With 3 remaining, Get(145) + 3 + Get(146)
        /// yields "あと&lt;color=#F15311&gt;3回&lt;/color&gt;で", and 147 or 149 finish the line. Entry
        /// 148 opens a tag that 149 closes in the same way.
        /// </summary>
        public const int INDEX_GENE_CENTER = 139;
        public const int INDEX_GENE_BTN_1_1 = 140;
        public const int INDEX_GENE_BTN_1_2 = 141;
        public const int INDEX_GENE_BTN_2 = 142;
        public const int INDEX_GENE_BTN_3 = 143;
        public const int INDEX_GENE_BTN_4 = 144;
        public const int INDEX_GENE_HELP_1_1 = 145;
        public const int INDEX_GENE_HELP_1_2 = 146;
        public const int INDEX_GENE_HELP_1_3 = 147;
        public const int INDEX_GENE_HELP_1_4 = 148;
        public const int INDEX_GENE_HELP_1_5 = 149;
        public const int INDEX_GENE_HELP_1_6 = 150;
        public const int INDEX_GENE_HELP_2 = 151;
        /// <summary>
        /// Two different refusals: entry 152 is shown when the path from the entrance to the main
        /// building is not connected, and 153 when the walk button is still locked. Neither takes
        /// any value.
        /// </summary>
        public const int INDEX_CANT_START_BATTLE = 152;
        public const int INDEX_CANT_SANPO_BTN = 153;
        /// <summary>
        /// Entries 155 to 157 wrap two amounts: 155 opens a tag, 156 closes it and opens the next,
        /// and 157 closes. For 300 coins and 40 prayers that gives Get(155) + 300 + Get(156) + 40 +
        /// Get(157). Buttons 158 and 160 hold the same text, with the video-doubling label at 159
        /// between them.
        /// </summary>
        public const int INDEX_ABSENCE_CENTER_1 = 154;
        public const int INDEX_ABSENCE_CENTER_2_1 = 155;
        public const int INDEX_ABSENCE_CENTER_2_2 = 156;
        public const int INDEX_ABSENCE_CENTER_2_3 = 157;
        public const int INDEX_ABSENCE_BTN_1 = 158;
        public const int INDEX_ABSENCE_BTN_2 = 159;
        public const int INDEX_ABSENCE_BTN_3 = 160;

        /// <summary>
        /// Entries 162 to 164 join around two counts the same way: Get(162) + orbs + Get(163) +
        /// diamonds + Get(164). Entries 165 and 166 are the claim button text before and after
        /// claiming that day.
        /// </summary>
        public const int INDEX_DAILY_1 = 161;
        public const int INDEX_DAILY_2_1 = 162;
        public const int INDEX_DAILY_2_2 = 163;
        public const int INDEX_DAILY_2_3 = 164;
        public const int INDEX_DAILY_BTN_1 = 165;
        public const int INDEX_DAILY_BTN_2 = 166;

        /// <summary>
        /// Entries 168 to 170 repeat the coin/prayer fragment layout of 155 to 157, and 171 to 173
        /// are three button labels for declining, summoning with a video, or summoning directly.
        /// </summary>
        public const int INDEX_HOOH_CENTER_1 = 167;
        public const int INDEX_HOOH_CENTER_2_1 = 168;
        public const int INDEX_HOOH_CENTER_2_2 = 169;
        public const int INDEX_HOOH_CENTER_2_3 = 170;
        public const int INDEX_HOOH_BTN_1 = 171;
        public const int INDEX_HOOH_BTN_2 = 172;
        public const int INDEX_HOOH_BTN_3 = 173;
        /// <summary>
        /// Entry 174 ends with a newline, so any remaining time appended after it starts on its own
        /// line; 312 ends the same way.
        /// </summary>
        public const int INDEX_HOOH_NEXT_TIME = 174;

        /// <summary>
        /// Entries 175 to 177 are prefixes ending in ": " for the totals. Entries 180 to 183 label
        /// the map buttons' selected, ready and locked states, with 182/183 wrapping a level number
        /// like 42/43.
        /// </summary>
        public const int INDEX_CONFIG_POWER = 175;
        public const int INDEX_CONFIG_COIN = 176;
        public const int INDEX_CONFIG_PRAYER = 177;
        public const int INDEX_CONFIG_SHOP_BTN = 178;
        public const int INDEX_CONFIG_POLICY_BTN = 179;
        public const int INDEX_CONFIG_MAP_BTN_SELECTED = 180;
        public const int INDEX_CONFIG_MAP_BTN_UNSELECTED = 181;
        public const int INDEX_CONFIG_MAP_BTN_LOCKED_1 = 182;
        public const int INDEX_CONFIG_MAP_BTN_LOCKED_2 = 183;
        /// <summary>
        /// The two map titles are ordinals, so INDEX_CONFIG_MAP_BTN_1_TITLE + m for m of 0 or 1
        /// picks one. There is no third map title entry in any array.
        /// </summary>
        public const int INDEX_CONFIG_MAP_BTN_1_TITLE = 184;
        public const int INDEX_CONFIG_MAP_BTN_2_TITLE = 185;
        public const int INDEX_CONFIG_SUB_BTN_1 = 186;
        public const int INDEX_CONFIG_SUB_BTN_2 = 187;
        public const int INDEX_CONFIG_SUB_BTN_3 = 188;
        public const int INDEX_CONFIG_SUB_BTN_4 = 189;
        /// <summary>
        /// Entries 190 and 191 contain a {0} placeholder and are meant to be passed through
        /// string.Format with an application id. In cnTexts, 190 has no placeholder, and
        /// string.Format ignores unused arguments, so formatting it with the id returns it
        /// unchanged. Entries 192 to 195 and 265 are used as they are.
        /// </summary>
        public const int INDEX_URL_REVIEW_IOS = 190;
        public const int INDEX_URL_REVIEW_ANDROID = 191;
        public const int INDEX_URL_SUPPORT = 192;
        public const int INDEX_URL_LICENSE = 193;
        public const int INDEX_URL_CREDIT = 194;
        public const int INDEX_URL_POLICY = 195;

        /// <summary>
        /// These shop labels and borders are self-contained rich text: each entry opens and closes
        /// its own size and color tags. They can be placed anywhere without companion fragments,
        /// unlike the shortage and count fragments above.
        /// </summary>
        public const int INDEX_SHOP_TL_0 = 196;
        public const int INDEX_SHOP_TL_1 = 197;
        public const int INDEX_SHOP_TR_0_1 = 198;
        public const int INDEX_SHOP_TR_0_2 = 199;
        public const int INDEX_SHOP_TR_1_1 = 200;
        public const int INDEX_SHOP_TR_1_2 = 201;
        public const int INDEX_SHOP_BORDER_1 = 202;
        public const int INDEX_SHOP_BORDER_2 = 203;

        /// <summary>
        /// Shop items 0 to 8 are title/price/sub triples with a stride of 3: title 204 + 3k, price
        /// 205 + 3k, sub 206 + 3k. For k = 4 that gives 216, 217 and 218. The formula stops at k =
        /// 8, because 231 to 233 are the NONE entries and item 9 starts at 234.
        /// </summary>
        public const int INDEX_SHOP_TITLE_0 = 204;
        public const int INDEX_SHOP_PRICE_0 = 205;
        public const int INDEX_SHOP_SUB_0 = 206;
        public const int INDEX_SHOP_TITLE_1 = 207;
        public const int INDEX_SHOP_PRICE_1 = 208;
        public const int INDEX_SHOP_SUB_1 = 209;
        public const int INDEX_SHOP_TITLE_2 = 210;
        public const int INDEX_SHOP_PRICE_2 = 211;
        public const int INDEX_SHOP_SUB_2 = 212;
        public const int INDEX_SHOP_TITLE_3 = 213;
        public const int INDEX_SHOP_PRICE_3 = 214;
        public const int INDEX_SHOP_SUB_3 = 215;
        public const int INDEX_SHOP_TITLE_4 = 216;
        public const int INDEX_SHOP_PRICE_4 = 217;
        public const int INDEX_SHOP_SUB_4 = 218;
        public const int INDEX_SHOP_TITLE_5 = 219;
        public const int INDEX_SHOP_PRICE_5 = 220;
        public const int INDEX_SHOP_SUB_5 = 221;
        public const int INDEX_SHOP_TITLE_6 = 222;
        public const int INDEX_SHOP_PRICE_6 = 223;
        public const int INDEX_SHOP_SUB_6 = 224;
        public const int INDEX_SHOP_TITLE_7 = 225;
        public const int INDEX_SHOP_PRICE_7 = 226;
        public const int INDEX_SHOP_SUB_7 = 227;
        public const int INDEX_SHOP_TITLE_8 = 228;
        public const int INDEX_SHOP_PRICE_8 = 229;
        public const int INDEX_SHOP_SUB_8 = 230;
        /// <summary>
        /// Entries 231 to 233 are empty strings in all three arrays. They give the same result as
        /// Get on an index past the end, so an empty label alone does not show which case occurred.
        /// </summary>
        public const int INDEX_SHOP_TL_NONE = 231;
        public const int INDEX_SHOP_TR_NONE = 232;
        public const int INDEX_SHOP_SUB_NONE = 233;

        /// <summary>
        /// After item 9's triple at 234 to 236, items 10 and 11 have only a title and a price
        /// (237/238 and 239/240) and no sub entry. Any stride arithmetic has to stop at 236.
        /// </summary>
        public const int INDEX_SHOP_TITLE_9 = 234;
        public const int INDEX_SHOP_PRICE_9 = 235;
        public const int INDEX_SHOP_SUB_9 = 236;
        public const int INDEX_SHOP_TITLE_10 = 237;
        public const int INDEX_SHOP_PRICE_10 = 238;
        public const int INDEX_SHOP_TITLE_11 = 239;
        public const int INDEX_SHOP_PRICE_11 = 240;
        /// <summary>
        /// Entries 241 and 242 are the buy and restore buttons. Entries 243 to 248 are single-entry
        /// result messages with no placeholders, so each can be shown as returned.
        /// </summary>
        public const int INDEX_SHOP_BTN = 241;
        public const int INDEX_RESTORE_BTN = 242;
        public const int INDEX_ALREADY_GENE_UP = 243;
        public const int INDEX_ALREADY_BUY = 244;
        public const int INDEX_SOLD_OUT = 245;
        public const int INDEX_ALREADY_RESTORE = 246;
        public const int INDEX_CANNOT_BUY_3PACK = 247;
        public const int INDEX_RESTORE_FINISH = 248;
        /// <summary>
        /// The two tutorial step texts and the lock messages 251 to 253 are whole messages. Entry
        /// 253 names the level in its text rather than taking it as an argument.
        /// </summary>
        public const int INDEX_TUTORIAL_STEP_1_0 = 249;
        public const int INDEX_TUTORIAL_STEP_2_0 = 250;
        public const int INDEX_LOCK_BTN_1 = 251;
        public const int INDEX_LOCK_BTN_2 = 252;
        public const int INDEX_LOCK_BTN_3 = 253;
        /// <summary>
        /// Entry 254 is the tutorial completion message, despite sitting between lock messages and
        /// review prompts in the numbering.
        /// </summary>
        public const int INDEX_TUTORIAL_STEP_2_6_0 = 254;
        /// <summary>
        /// The prompts 255 to 260 come in two sets of yes button, no button and question, with the
        /// question last in each set (257 and 260).
        /// </summary>
        public const int INDEX_YES_FUN_BTN = 255;
        public const int INDEX_NO_FUN_BTN = 256;
        public const int INDEX_ASK_FUN = 257;
        public const int INDEX_YES_REVIEW_BTN = 258;
        public const int INDEX_NO_REVIEW_BTN = 259;
        public const int INDEX_ASK_REVIEW = 260;
        /// <summary>
        /// Entry 261 is plain share text with no markup, so it can be handed to a sharing call as
        /// returned.
        /// </summary>
        public const int INDEX_SNS_SHARE = 261;
        public const int INDEX_FAILED_VIDEO_LOAD = 262;
        public const int INDEX_CANNOT_REMOVE = 263;
        public const int INDEX_ODDS_BTN = 264;
        public const int INDEX_URL_ODDS = 265;
        public const int INDEX_WORKER_MAX_2 = 266;
        /// <summary>
        /// Entry 267 holds a {0} placeholder for the version string, and 269 holds one for the map
        /// number. Get returns them unformatted, so callers must apply string.Format before
        /// display.
        /// </summary>
        public const int INDEX_TITLE_VERSION = 267;
        public const int INDEX_INIT_MAP_BTN = 268;
        public const int INDEX_INIT_MAP = 269;
        /// <summary>
        /// Entries 270 to 275 are six config sub-button labels in fixed order. The other arrays can
        /// differ at a position, as cnTexts does at 274, so the text at a given index is not
        /// guaranteed to match across languages.
        /// </summary>
        public const int INDEX_CONFIG_ETC_SUB_BTN_1 = 270;
        public const int INDEX_CONFIG_ETC_SUB_BTN_2 = 271;
        public const int INDEX_CONFIG_ETC_SUB_BTN_3 = 272;
        public const int INDEX_CONFIG_ETC_SUB_BTN_4 = 273;
        public const int INDEX_CONFIG_ETC_SUB_BTN_5 = 274;
        public const int INDEX_CONFIG_ETC_SUB_BTN_6 = 275;
        /// <summary>
        /// Entries 276 and 279 report completed consistency fixes for carpenters and storage.
        /// Entries 277, 278 and 297 are present notices, and 278 and 297 state their reward amounts
        /// as literal text.
        /// </summary>
        public const int INDEX_FIX_WORKERS = 276;
        public const int INDEX_PRESENT_0 = 277;
        public const int INDEX_PRESENT_1 = 278;
        public const int INDEX_FIX_STORAGE = 279;
        /// <summary>
        /// Entries 280 to 282 are sound setting labels.
        /// </summary>
        public const int INDEX_CONFIG_SOUND_BGM = 280;
        public const int INDEX_CONFIG_SOUND_SE = 281;
        public const int INDEX_CONFIG_SUB_BTN_5 = 282;
        /// <summary>
        /// The five mirror names are consecutive, so INDEX_NAME_MIRROR_1 + k for k from 0 to 4
        /// selects one, and all five share the single note at 288.
        /// </summary>
        public const int INDEX_NAME_MIRROR_1 = 283;
        public const int INDEX_NAME_MIRROR_2 = 284;
        public const int INDEX_NAME_MIRROR_3 = 285;
        public const int INDEX_NAME_MIRROR_4 = 286;
        public const int INDEX_NAME_MIRROR_5 = 287;
        public const int INDEX_NOTE_MIRROR = 288;
        /// <summary>
        /// Entry 289 is a whole message with no placeholder.
        /// </summary>
        public const int INDEX_ERROR_LOCAL_TIME = 289;
        public const int INDEX_SKILL_NAME_KOKUBA = 290;
        public const int INDEX_SKILL_NOTE_KOKUBA = 291;
        public const int INDEX_NAME_KOKUBA = 292;
        /// <summary>
        /// Entry 293 tells the player that a restart is needed. SetLang itself changes selectedLang
        /// at once, and every later Get reads the new array, but strings already fetched keep the
        /// old language because Get returns the stored entry, not a live binding.
        /// </summary>
        public const int INDEX_CHANGE_LANG = 293;
        /// <summary>
        /// The speed labels are consecutive, 294 to 296, in the order ×1, ×3, ×6. The ×10 option
        /// has no button label here and is only mentioned in message 320.
        /// </summary>
        public const int INDEX_CONFIG_SPEED_SUB_BTN_1 = 294;
        public const int INDEX_CONFIG_SPEED_SUB_BTN_2 = 295;
        public const int INDEX_CONFIG_SPEED_SUB_BTN_3 = 296;
        public const int INDEX_PRESENT_2 = 297;
        public const int INDEX_SKILL_NAME_HONGU_PROTECTION = 298;
        public const int INDEX_SKILL_NOTE_HONGU_PROTECTION = 299;
        public const int INDEX_SKILL_NAME_HONGU_PROTECTION_B = 300;
        public const int INDEX_SKILL_NOTE_HONGU_PROTECTION_B = 301;
        public const int INDEX_SKILL_NAME_SANPO_TOGETHER = 302;
        public const int INDEX_SKILL_NOTE_SANPO_TOGETHER = 303;
        /// <summary>
        /// Unlike the three-part coin, prayer and orb messages, entry 304 is a single template with
        /// {0} for the required amount and {1} for the amount held. It needs
        /// string.Format(Get(304), required, held) rather than concatenation.
        /// </summary>
        public const int INDEX_SHORT_STONE = 304;
        public const int INDEX_CANT_START_SANPO = 305;
        public const int INDEX_RETURN_FROM_SANPO = 306;

        /// <summary>
        /// The level in entry 307 is joined in as a literal 80 when the arrays initialise, so it
        /// has to be edited in each array to change.
        /// </summary>
        public const int INDEX_LOCK_BTN_4 = 307;
        public const int INDEX_TRY_BTN = 308;
        public const int INDEX_MOVIE_PLUS_BTN = 309;
        public const int INDEX_MOVIE_TODAY_BTN = 310;

        /// <summary>
        /// Entry 311 needs string.Format with the remaining count. Entry 314 takes a level as {0}
        /// and starts with a newline, as does 315, so both are meant to be appended under an
        /// existing line.
        /// </summary>
        public const int INDEX_EVENT_TICKET_NUM = 311;
        public const int INDEX_SHORT_EVENT_TICKET = 312;
        public const int INDEX_EVENT_COMPLETED = 313;
        public const int INDEX_EVENT_TITLE_L = 314;
        public const int INDEX_EVENT_TITLE_C = 315;
        public const int INDEX_EVENT_TITLE_1 = 316;
        /// <summary>
        /// Entries 316 and 317 hold the same name in every array, and 318 is the only enemy note
        /// that sets its own size tag.
        /// </summary>
        public const int INDEX_NAME_ENEMY_3 = 317;
        public const int INDEX_NOTE_ENEMY_3 = 318;
        /// <summary>
        /// Entry 319 takes the number of stones received as {0}.
        /// </summary>
        public const int INDEX_GET_STONE = 319;

        public const int INDEX_UNLOCK_SPEED_10 = 320;
        public const int INDEX_SHOP_TITLE_12 = 321;
        public const int INDEX_SHOP_PRICE_12 = 322;
        public const int INDEX_SHOP_SUB_12 = 323;
        public const int INDEX_SHOP_TITLE_13 = 324;
        public const int INDEX_SHOP_PRICE_13 = 325;
        public const int INDEX_SHOP_SUB_13 = 326;
        public const int INDEX_SHOP_TITLE_14 = 327;
        public const int INDEX_SHOP_PRICE_14 = 328;
        public const int INDEX_SHOP_SUB_14 = 329;
        public const int INDEX_SHOP_TITLE_15 = 330;
        public const int INDEX_SHOP_PRICE_15 = 331;
        public const int INDEX_SHOP_SUB_15 = 332;
        /// <summary>
        /// Entry 333 is a second copy of the bundle refusal at 247, kept at its own index for the
        /// second bundle. In jpTexts the text is identical to 247.
        /// </summary>
        public const int INDEX_CANNOT_BUY_3PACK_2 = 333;
        /// <summary>
        /// Entries 334 to 336 are short bonus markers.
        /// </summary>
        public const int INDEX_BONUS_MARK = 334;
        public const int INDEX_COIN_BONUS_MARK = 335;
        public const int INDEX_PRAYER_BONUS_MARK = 336;
        /// <summary>
        /// Item 16's triple at 337 to 339 exists only in jpTexts. enTexts and cnTexts both end with
        /// the marker at 336, so for LANG_EN, LANG_NONE or LANG_CN these three indices return ""
        /// through Get's length check.
        /// </summary>
        public const int INDEX_SHOP_TITLE_16 = 337;
        public const int INDEX_SHOP_PRICE_16 = 338;
        public const int INDEX_SHOP_SUB_16 = 339;

        /// <summary>
        /// Index into textsList for every Get call. It starts at LANG_NONE, whose slot stays null
        /// until Init runs, so a Get before Init throws NullReferenceException on texts.Length.
        /// </summary>
        public static int selectedLang = LANG_NONE;
        /// <summary>
        /// Outer array with one slot per LANG_ value, 4 in all. The inner arrays are assigned only
        /// by Init as references to the arrays below, not copies, so changing an element of enTexts
        /// at run time changes what Get returns for both LANG_NONE and LANG_EN.
        /// </summary>
        public static string[][] textsList = new string[LANG_NUM + 1][];

        /// <summary>
        /// Japanese strings with 340 entries, one for every index from 0 to 339, making it the only
        /// array that reaches the last constant. Entries use rich-text tags such as
        /// &lt;color=#RRGGBB&gt; and &lt;size=N&gt;, and several are fragments that only read
        /// correctly when joined with their neighbours. The field is public, static and writable,
        /// so any code can replace it, but textsList keeps whatever array Init last stored.
        /// </summary>
        public static string[] jpTexts = new string[] {
            "樹木は<color=#F15311>" + 2000 + "</color>個までしか設置できません\n\n先に他の樹木を撤去してください",
            "Rの施設は<color=#F15311>" + 40 + "</color>個までしか設置できません\n\n先に他の施設を撤去してください",
            "SRの施設は<color=#F15311>" + 15 + "</color>個までしか設置できません\n\n先に他の施設を撤去してください",
            "SSRの施設は<color=#F15311>" + 7 + "</color>個までしか設置できません\n\n先に他の施設を撤去してください",
            "<color=#F15311>大工</color>の空きがないため開始できません\n\nダイヤで工事をすぐに完了させて空きを作りますか？",
            "OK",
            "キャンセル",
            "はい",
            "いいえ",
            "欲しい",
            "いらない",
            "「<color=#F15311>金貨</color>」が足りません\n\n必要数: <color=#F15311>",
            "</color>\n所持数: <color=#000000>",
            "</color>",
            "「<color=#F15311>祈り</color>」が足りません\n\n必要数: <color=#F15311>",
            "</color>\n所持数: <color=#000000>",
            "</color>", 
            "<color=#F15311>ダイヤ</color>を使ってすぐに完了しますか？",
            "<color=#F15311>ダイヤ</color>が足りません\n\nダイヤを購入しますか？",
            "「<color=#F15311>宝玉</color>」が足りません\n\n必要数: <color=#F15311>",
            "</color>\n所持数: <color=#000000>",
            "</color>",
            "<color=#F15311>宝玉</color>を使って限界突破しますか？",

            " - ",
            "本宮",
            "安倍晴明 (兄)",
            "ミコト (妹)",
            "クロ (犬)",
            "小次郎",
            "桜",
            "玄翁斎",
            "夕顔",
            "景虎 (猫)",
            "鳥居",
            "大鳥居",
            "祟り神",
            "荒ぶる祟り神",

            "セーブ中...",
            "ロード中...",
            "<color=#F15311>未解放</color>のキャラクターです",
            "配置",
            "レベルアップ",
            "Lv.",
            "で解放",
            "イベントで解放",
            "<color=#F15311>MAXレベル</color>に到達しています\nすごい！",
            "名前: ",
            "<color=#1D9857>Max:</color> ",
            "Lv. ",
            "祈り獲得量(1時間): ",
            "Lv.",
            "で解放: ",
            "<color=#E88927>スキル",
            ": </color>",
            "神馬召喚",
            "【神馬召喚】\n\n戦闘開始から<color=#F15311>30秒後</color>に神馬を召喚する。\n" +
            "神社の総護力に応じたダメージを与える。\n" +
            "敵の向きによりダメージ量が変わる。",
            "神兎召喚",
            "【神兎召喚】\n\n戦闘開始から<color=#F15311>10秒後</color>に神兎を召喚する。\n" +
            "神社の総護力に応じたダメージを与える。\n" +
            "敵の向きによりダメージ量が変わる。\n" +
            "味方に当てないように注意しよう。",
            "本宮パワーアップ",
            "【本宮パワーアップ】\n\n本宮の護力と資源獲得量が<color=#F15311>5%</color>増加する",
            "大本宮パワーアップ",
            "【大本宮パワーアップ】\n\n本宮の護力と資源獲得量が<color=#F15311>10%</color>増加する",
            "小本宮パワーアップ",
            "【小本宮パワーアップ】\n\n本宮の護力と資源獲得量が<color=#F15311>2%</color>増加する",
            "大工+1",
            "【大工+1】\n\n<color=#F15311>大工</color>の最大数が1増加する",
            " - ",
            " - ",

            "御神木",
            "御神石",
            "手水舎",
            "手水舎",
            "神楽殿 (一ノ型)",
            "神楽殿 (二ノ型)",
            "社務所",
            "絵馬掛け",
            "随神門",
            "神門",
            "三重ノ塔",
            "茶屋",
            "末社",
            "摂社",
            "神門",
            "おみくじ屋",
            "大神門",
            "護力: ",
            "金貨獲得量(1時間): ",
            " - ",
            " - ",
            "犬神の末裔である凄腕の侍。\nその剣は神魔にも届く。",
            "好奇心旺盛な町娘。\n猫神に魅入られネコミミとなる。",
            "三千世界を統べる妖狐の血族。\n仙界にて最強と噂される。",
            "俳句が趣味の好々爺。\nかくりよの里で茶器を商っている。",
            "暗黒界より来たりし祟り神。\n撃退すると神社レベルアップ。",
            "稀によく来る凶暴な祟り神。\n撃退報酬はR以上確定。",
            
            "狛犬",
            "お稲荷さん",
            "赤灯篭",
            "石灯篭",
            "鹿威し",
            "立て札",
            "建物の横に設置すると\n自然ボーナス効果が発生する。\n(一つの建物に対して重複はしない)",
            "明緑の木",
            "新緑の木",
            "この木",
            "なんの木",
            "きになる木",
            "橙の木",
            "紅の木",
            "桜の木",
            "白の木",
            "雪の木",
            "新緑の杉",
            "杉の木",
            "茂み",
            "黄色い野花",
            "青い野花",
            "赤い野花",
            "紫の野花",
            "入り口",
            "神社への入場口。",
            "散歩先",
            "お気に入りの散歩コース。",
            "壱ノ泉",
            "豊富な水が湧き出す泉。",
            "弐ノ泉",
            "清らかな水が湧き出す泉。",
            "参ノ泉",
            "美味しい水が湧き出す泉。",
            "肆ノ泉",
            "神聖な水が湧き出す泉。",

            "<color=#1111FF>お祓いに失敗しました…</color>\n\n<color=#F15311>ヒント1: </color>建物のレベルを上げて\n護力を高めよう",
            "<color=#1111FF>お祓いに失敗しました…</color>\n\n<color=#F15311>ヒント2: </color>建物の横に草木を置いて\nボーナス効果を得よう",
            "<color=#1111FF>お祓いに失敗しました…</color>\n\n<color=#F15311>ヒント3: </color>キャラクターのレベルを上げて\n神獣を召喚しよう",
            "吠え",
            "【吠え】\n\n戦闘開始から<color=#F15311>20秒後</color>に突然吠えて\n敵をビックリさせる。前方2マスが対象。",
            "神馬",
            "鳳凰",
            "神兎",
            "【創造】",
            "確率をUP",
            "確率UP済",
            "実行",
            "配置",
            "OK",
            "あと<color=#F15311>",
            "回</color>で",
            "以上確定!",
            "今回<color=#F15311>",
            "</color>以上確定!",
            "\n強敵の時はR以上確定",
            "残り",
            "入り口から本宮までの<color=#F15311>道</color>が\n繋がっていないため開始できません",
            "散歩ボタンは<color=#F15311>ペット(犬)</color>を\n仲間にすることで解放されます",
            "留守中に貯まりました",
            "【金貨】<color=#F15311>",
            "</color>\n【祈り】<color=#F15311>",
            "</color>",
            "獲得",
            "動画でx2",
            "獲得",
            "<color=#F15311>ログインボーナス</color>",
            "【<color=#23C02A>宝\u3000玉</color>】",
            " 個\n【<color=#39B0C0>ダイヤ</color>】",
            " 個",
            "受け取り",
            "本日受取済",            
            "鳳凰召喚で獲得チャンス",
            "【金貨】<color=#F15311>",
            "</color>\n【祈り】<color=#F15311>",
            "</color>",
            "いらない",
            "動画で召喚",
            "召喚",
            "次の<color=#F15311>鳳凰</color>召喚まであと\n",
            "総護力: ",
            "金貨獲得(1時間): ",
            "祈り獲得(1時間): ",
            "売店",
            "【プライバシーポリシー】",
            "選択中",
            "準備完了",
            "Lv.",
            "\nで解放",
            "壱",
            "弐",
            "★",
            "？",
            "〓",
            "者",
            "itms-apps://itunes.apple.com/app/id{0}?mt=8",
            "market://details?id={0}",
            "http://shrine-studio.example/jinja_support.html",
            "http://shrine-studio.example/jinja_license.html",
            "http://shrine-studio.example/jinja_credit.html",
            "http://shrine-studio.example/jinja_policy.html",
            "<size=14><color=#FF0029>お得！</color></size>",
            "<size=14><color=#FF0029>限定！</color></size>",
            "<size=12><color=#FFFFFF>本日あと",
            "回</color></size>",
            "<size=12><color=#000000>残り",
            "個</color></size>",
            "<size=18><color=#000000>----------------</color></size>",
            "<size=18><color=#000000>----------</color></size>",
            "<size=24><color=#FCFC75>３点パック</color></size>",
            "<size=15><color=#FFFFFF>750円  </color></size><size=20><color=#FF0029>370</color><color=#FFFFFF>円</color></size>",
            "<size=14><color=#B6E6C2>大工＋1、鳳凰UP\n高レア確率UPの\nお勧め3点パック</color>\n</size>",
            "<size=20><color=#FCFC75>大工＋1</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<size=11><color=#B6E6C2>一度のみ購入可\n３点パックを\n購入しても在庫\nがなくなります</color>\n</size>",
            "<size=20><color=#FCFC75>高レア\n確率UP</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<color=#B6E6C2><size=12>SSR:0.5→2%\nSR:1→4%\nR:5→10%</size><size=11>\n一度買えば永続\n</size></color>",
            "<size=20><color=#FCFC75>鳳凰UP</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<size=11><color=#B6E6C2>鳳凰召喚の\n報酬が通常の\n30%UP！\n一度買えば永続</color>\n</size>",
            "<color=#FCFC75><size=24>宝玉</size><size=18>3個</size></color>",
            "<size=20><color=#FFFFFF>120円</color></size>",
            "<size=14><color=#B6E6C2>宝玉で限界突破！\n1日に1回購入可能\n毎日9時にリセット</color>\n</size>",
            "<color=#FCFC75><size=24>ダイヤ</size><size=18>10個</size></color>",
            "<size=20><color=#FFFFFF>120円</color></size>",
            "<size=14><color=#B6E6C2>長い待ち時間を\nダイヤで短縮！\n</color>\n</size>",
            "<color=#FCFC75><size=24>ダイヤ</size><size=18>50個</size></color>",
            "<size=20><color=#FFFFFF>490円</color></size>",
            "<size=14><color=#B6E6C2>少しお得な\n並盛りセット！\n</color>\n</size>",
            "<color=#FCFC75><size=24>ダイヤ</size><size=18>110個</size></color>",
            "<size=20><color=#FFFFFF>980円</color></size>",
            "<size=14><color=#B6E6C2>さらにお得な\n大盛りセット！\n</color>\n</size>",
            "<color=#FCFC75><size=24>ダイヤ</size><size=18>250個</size></color>",
            "<size=20><color=#FFFFFF>1840円</color></size>",
            "<size=13><color=#B6E6C2>まとめ買いで超お得！\n増し増し潤沢セット\n</color>\n</size>",
            "",
            "",
            "",
            "<size=24><color=#FF0085>建物パック</color></size>",
            "<color=#000000><size=15>620円  </size><size=20>490円</size></color>",
            "<size=14><color=#FF4E00>[SSR] 御神木\n[SR] おみくじ屋\nおまけダイヤ×20</color>\n</size>",
            "<size=14><color=#FF0085>【ショップ限定品】</color></size>",
            "<color=#000000><size=15>御神木  </size><size=20>370円</size></color>",
            "<size=14><color=#FF0085>【ショップ限定品】</color></size>",
            "<color=#000000><size=12>おみくじ屋  </size><size=20>250円</size></color>",
            "買う",
            "購入の復元",
            "すでに確率UP済みです",
            "すでに購入済みです",
            "在庫切れです",
            "すでに復元済みです",
            "バラで2点以上購入済みのため\nこの商品を買うことはできません",
            "復元が完了しました",
            "<color=#F15311>チュートリアル</color>\n[ その１ ]\n参拝者がお参りする様子を眺めましょう",
            "<color=#F15311>チュートリアル</color>\n[ その２ ]\n敵を倒して建物を獲得しましょう\n(右下のボタンからスタート)",
            "この機能は<color=#F15311>チュートリアル</color>\n完了後に解放されます",
            "この機能は<color=#F15311>チュートリアル</color>\n[その２]で解放されます",
            "この機能は<color=#F15311>Lv.25</color>の\n水源解放後に有効になります",
            "<color=#F15311>おめでとうございます！</color>\nチュートリアルが完了しました\nここから先はあなただけの神社を\n自由に作っていきましょう",
            "楽しい",
            "楽しくない",
            "ゲームを楽しめていますか？",
            "評価する",
            "今はしない",
            "もしよければストアで\n<color=#F15311>レビューや評価</color>をいただけると\n開発の励みになります",
            "箱庭神社、運営中！ #箱庭神社",
            "動画の読み込みに失敗しました",
            "この建物は<color=#F15311>工事中</color>のため撤去できません",
            "提供割合",
            "http://shrine-studio.example/jinja_odds.html",
            "<color=#F15311>大工</color>の空きがないため開始できません\n\n別のマップで工事をしている大工を\n解放してください",
            "     像素神庙 - JINJA      <size=11>Ver.{0}</size>",
            "初期化",
            "第<color=#F15311>{0}</color>マップを初期化しますか？\n\n・建物や樹木は倉庫に撤去されます\n・地形はデフォルト状態になります",
            "プレゼント",
            "大工整合",
            "ライセンス",
            "倉庫整合",
            "デバッグ",
            "-",
            "<color=#F15311>大工</color>を整合しました",
            "全て受け取り済みです",
            "【不具合のお詫び】\n<color=#F15311>宝玉×12、ダイヤ×50</color>\nを受け取りました",
            "<color=#F15311>倉庫</color>を整合しました",
            "音楽",
            "効果音",
            "♪",
            "水神鏡 (壱)",
            "水神鏡 (弐)",
            "水神鏡 (参)",
            "水神鏡 (肆)",
            "水神鏡 (伍)",
            "水神の宿りし神器。\n水を吸い込むことで鏡を作り出し\n神獣の進路を変える。",
            "端末の時間が合っていません。",
            "黒馬召喚",
            "【黒馬召喚】\n\n戦闘開始から<color=#F15311>55秒後</color>に黒馬を召喚する。\n" +
            "神社の総護力に応じたダメージを与える。\n" +
            "敵の向きによりダメージ量が変わる。",
            "黒馬",
            "アプリを再起動すると\n言語が変更されます。",
            "1 倍速",
            "3 倍速",
            "6 倍速",
            "【倍速記念プレゼント】\n<color=#F15311>ダイヤ×10</color>\nを受け取りました",
            "本宮守護",
            "【本宮守護】\n\n自分のLvが上がるとごに\n本宮の<color=#F15311>護力</color>も増加する。",
            "本宮守護プラス",
            "【本宮守護プラス】\n\n<color=#F15311>本宮守護</color>の効果が増加する",
            "一緒に散歩",
            "【一緒に散歩】\n\n他の住人と<color=#F15311>一緒</color>に散歩する。",
            "「<color=#F15311>心石</color>」が足りません\n\n必要数: <color=#F15311>{0}</color>\n所持数: <color=#000000>{1}</color>",
            "散歩先に<color=#F15311>道</color>が繋がっていません",
            "<color=#F15311>定位置</color>に戻りました。",
            "この機能は<color=#F15311>Lv." + 80 + "</color>で有効になります",
            "挑戦",
            "動画で+1",
            "本日視聴済み",
            "本日あと <color=#ff9314>{0}</color> 回",
            "イベントチケットがありません\n次の<color=#F15311>チケット</color>獲得まであと\n",
            "このイベントは<color=#F15311>クリア済み</color>です",
            "\n<color=#21ff11>Lv.{0}</color>",
            "\n<color=#21ff11>完封</color>",
            "冥府の王",
            "冥府の王",
            "<size=13>幽界の亡者を束ねし古の王。\n各地に分霊を遣わし領土拡大を企む。\n祟り神とは旧知の仲。</size>",
            "<color=#F15311>心石</color>{0}個を獲得しました",
            "10倍速は<color=#F15311>ショップ</color>で購入できます",

            "<size=19><color=#FCFC75>(第2弾)\n３点パック</color></size>",
            "<size=15><color=#FFFFFF>750円  </color></size><size=20><color=#FF0029>370</color><color=#FFFFFF>円</color></size>",
            "<size=14><color=#B6E6C2>戦闘10倍速、\n金貨UP、祈りUP\nの3点パック</color>\n</size>",
            "<size=20><color=#FCFC75>戦闘\n10倍速</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<size=11><color=#B6E6C2>一度のみ購入可\n(第2弾)3点パックを\n購入しても在庫\nがなくなります</color>\n</size>",
            "<size=20><color=#FCFC75>金貨UP</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<size=11><color=#B6E6C2>施設(Lv.16以上)の\n金貨獲得量が\n通常の30%UP！\n一度買えば永続</color>\n</size>",
            "<size=20><color=#FCFC75>祈りUP</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<size=11><color=#B6E6C2>施設(Lv.16以上)の\n祈り獲得量が\n通常の30%UP！\n一度買えば永続</color>\n</size>",
            "バラで2点以上購入済みのため\nこの商品を買うことはできません",
            
            "(+)",
            "(C)",
            "(P)",
            "<color=#FCFC75><size=18>イベント\nチケット</size><size=18>12枚</size></color>",
            "<size=20><color=#FFFFFF>490円</color></size>",
            "<size=13><color=#B6E6C2>一度のみ購入可能。\nチケットを使って\nスピード攻略！</color>\n</size>",
        };
        
        /// <summary>
        /// English strings used for both LANG_NONE and LANG_EN. They run from 0 to 336, three
        /// entries fewer than jpTexts, so the highest three indices fall through to Get's
        /// empty-string result. Entries 42 and 43 differ from the other arrays in how a level
        /// number is wrapped.
        /// </summary>
        public static string[] enTexts = new string[] {
            "Only <color=#F15311>" + 2000 + "</color> trees can be installed.\n\nRemove the other trees first.",
            "Only <color=#F15311>" + 40 + "</color> R facilities can be installed. Remove the other facilities first.",
            "Only <color=#F15311>" + 15 + "</color> SR facilities can be installed. Remove the other facilities first.",
            "Only <color=#F15311>" + 7 + "</color> SSR facilities can be installed. Remove the other facilities first.",
            "All <color=#F15311>carpenters</color> are on the job and cannot be started.\nWould you like to have the work completed in diamonds right away?",
            "OK",
            "CANCEL",
            "YES",
            "NO",
            "Want",
            "No thanks",
            "Shortage of <color=#F15311>gold</color>.\n\nRequired: <color=#F15311>",
            "</color>\n  Stocked: <color=#000000>",
            "</color>",
            "Shortage of <color=#F15311>prayer</color>.\n\nRequired: <color=#F15311>",
            "</color>\n  Stocked: <color=#000000>",
            "</color>", 
            "Will you be done with the <color=#F15311>diamonds</color> soon?",
            "Shortage of <color=#F15311>diamonds</color>.\n\nWould you like to buy a diamond?",
            "Shortage of <color=#F15311>orb</color>.\n\nRequired: <color=#F15311>",
            "</color>\n  Stocked: <color=#000000>",
            "</color>",
            "Do you want to break through the limit using the <color=#F15311>orb</color>?",
            
            " - ",
            "Main shrine",
            "Abe No Seimei",
            "Mikoto",
            "Kuro",
            "Kojiro",
            "Sakura",
            "Genohsai",
            "Yugao",
            "Kagetora",
            "Torii",
            "Otorii",
            "Dark god",
            "Raging dark god",

            "Save...",
            "Loading...",
            "<color=#F15311>Locked</color> character",
            "SET",
            "LEVEL UP",
            "Unlock Lv.",
            "",
            "Coming soon",
            "The <color=#F15311>MAX level</color> has been reached.\nGreat!",
            "Name: ",
            "<color=#1D9857>Max:</color> ",
            "Lv. ",
            "Prayer(1H): ",
            "Unlock Lv.",
            ": ",
            "<color=#E88927>Skill",
            ": </color>",
            "神馬召喚",
            "【神馬召喚】\n\n戦闘開始から<color=#F15311>30秒後</color>に神馬を召喚する。\n" +
            "神社の総護力に応じたダメージを与える。\n" +
            "敵の向きによりダメージ量が変わる。",
            "神兎召喚",
            "【神兎召喚】\n\n戦闘開始から<color=#F15311>10秒後</color>に神兎を召喚する。\n" +
            "神社の総護力に応じたダメージを与える。\n" +
            "敵の向きによりダメージ量が変わる。\n" +
            "味方に当てないように注意しよう。",
            "本宮パワーアップ",
            "【本宮パワーアップ】\n\n本宮の護力と資源獲得量が<color=#F15311>5%</color>増加する",
            "大本宮パワーアップ",
            "【大本宮パワーアップ】\n\n本宮の護力と資源獲得量が<color=#F15311>10%</color>増加する",
            "小本宮パワーアップ",
            "【小本宮パワーアップ】\n\n本宮の護力と資源獲得量が<color=#F15311>2%</color>増加する",
            "大工+1",
            "【大工+1】\n\n<color=#F15311>大工</color>の最大数が1増加する",
            " - ",
            " - ",

            "御神木",
            "御神石",
            "手水舎",
            "手水舎",
            "神楽殿 (一ノ型)",
            "神楽殿 (二ノ型)",
            "社務所",
            "絵馬掛け",
            "随神門",
            "神門",
            "三重ノ塔",
            "茶屋",
            "末社",
            "摂社",
            "神門",
            "おみくじ屋",
            "大神門",
            "護力: ",
            "金貨獲得量(1時間): ",
            " - ",
            " - ",
            "犬神の末裔である凄腕の侍。\nその剣は神魔にも届く。",
            "好奇心旺盛な町娘。\n猫神に魅入られネコミミとなる。",
            "三千世界を統べる妖狐の血族。\n仙界にて最強と噂される。",
            "俳句が趣味の好々爺。\nかくりよの里で茶器を商っている。",
            "暗黒界より来たりし祟り神。\n撃退すると神社レベルアップ。",
            "稀によく来る凶暴な祟り神。\n撃退報酬はR以上確定。",
            
            "狛犬",
            "お稲荷さん",
            "赤灯篭",
            "石灯篭",
            "鹿威し",
            "立て札",
            "建物の横に設置すると\n自然ボーナス効果が発生する。\n(一つの建物に対して重複はしない)",
            "明緑の木",
            "新緑の木",
            "この木",
            "なんの木",
            "きになる木",
            "橙の木",
            "紅の木",
            "桜の木",
            "白の木",
            "雪の木",
            "新緑の杉",
            "杉の木",
            "茂み",
            "黄色い野花",
            "青い野花",
            "赤い野花",
            "紫の野花",
            "入り口",
            "神社への入場口。",
            "散歩先",
            "お気に入りの散歩コース。",
            "壱ノ泉",
            "豊富な水が湧き出す泉。",
            "弐ノ泉",
            "清らかな水が湧き出す泉。",
            "参ノ泉",
            "美味しい水が湧き出す泉。",
            "肆ノ泉",
            "神聖な水が湧き出す泉。",

            "<color=#1111FF>お祓いに失敗しました…</color>\n\n<color=#F15311>ヒント1: </color>建物のレベルを上げて\n護力を高めよう",
            "<color=#1111FF>お祓いに失敗しました…</color>\n\n<color=#F15311>ヒント2: </color>建物の横に草木を置いて\nボーナス効果を得よう",
            "<color=#1111FF>お祓いに失敗しました…</color>\n\n<color=#F15311>ヒント3: </color>キャラクターのレベルを上げて\n神獣を召喚しよう",
            "吠え",
            "【吠え】\n\n戦闘開始から<color=#F15311>20秒後</color>に突然吠えて\n敵をビックリさせる。前方2マスが対象。",
            "神馬",
            "鳳凰",
            "神兎",
            "【創造】",
            "確率をUP",
            "確率UP済",
            "実行",
            "配置",
            "OK",
            "あと<color=#F15311>",
            "回</color>で",
            "以上確定!",
            "今回<color=#F15311>",
            "</color>以上確定!",
            "\n強敵の時はR以上確定",
            "残り",
            "入り口から本宮までの<color=#F15311>道</color>が\n繋がっていないため開始できません",
            "散歩ボタンは<color=#F15311>ペット(犬)</color>を\n仲間にすることで解放されます",
            "留守中に貯まりました",
            "【金貨】<color=#F15311>",
            "</color>\n【祈り】<color=#F15311>",
            "</color>",
            "獲得",
            "動画でx2",
            "獲得",
            "<color=#F15311>ログインボーナス</color>",
            "【<color=#23C02A>宝\u3000玉</color>】",
            " 個\n【<color=#39B0C0>ダイヤ</color>】",
            " 個",
            "受け取り",
            "本日受取済",            
            "鳳凰召喚で獲得チャンス",
            "【金貨】<color=#F15311>",
            "</color>\n【祈り】<color=#F15311>",
            "</color>",
            "いらない",
            "動画で召喚",
            "召喚",
            "次の<color=#F15311>鳳凰</color>召喚まであと\n",
            "総護力: ",
            "金貨獲得(1時間): ",
            "祈り獲得(1時間): ",
            "売店",
            "【プライバシーポリシー】",
            "選択中",
            "準備完了",
            "Lv.",
            "\nで解放",
            "壱",
            "弐",
            "★",
            "？",
            "〓",
            "者",
            "itms-apps://itunes.apple.com/app/id{0}?mt=8",
            "market://details?id={0}",
            "http://shrine-studio.example/jinja_support.html",
            "http://shrine-studio.example/jinja_license.html",
            "http://shrine-studio.example/jinja_credit.html",
            "http://shrine-studio.example/jinja_policy.html",
            "<size=14><color=#FF0029>お得！</color></size>",
            "<size=14><color=#FF0029>限定！</color></size>",
            "<size=12><color=#FFFFFF>本日あと",
            "回</color></size>",
            "<size=12><color=#000000>残り",
            "個</color></size>",
            "<size=18><color=#000000>----------------</color></size>",
            "<size=18><color=#000000>----------</color></size>",
            "<size=24><color=#FCFC75>３点パック</color></size>",
            "<size=15><color=#FFFFFF>750円  </color></size><size=20><color=#FF0029>370</color><color=#FFFFFF>円</color></size>",
            "<size=14><color=#B6E6C2>大工＋1、鳳凰UP\n高レア確率UPの\nお勧め3点パック</color>\n</size>",
            "<size=20><color=#FCFC75>大工＋1</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<size=11><color=#B6E6C2>一度のみ購入可\n３点パックを\n購入しても在庫\nがなくなります</color>\n</size>",
            "<size=20><color=#FCFC75>高レア\n確率UP</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<color=#B6E6C2><size=12>SSR:0.5→2%\nSR:1→4%\nR:5→10%</size><size=11>\n一度買えば永続\n</size></color>",
            "<size=20><color=#FCFC75>鳳凰UP</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<size=11><color=#B6E6C2>鳳凰召喚の\n報酬が通常の\n30%UP！\n一度買えば永続</color>\n</size>",
            "<color=#FCFC75><size=24>宝玉</size><size=18>3個</size></color>",
            "<size=20><color=#FFFFFF>120円</color></size>",
            "<size=14><color=#B6E6C2>宝玉で限界突破！\n1日に1回購入可能\n毎日9時にリセット</color>\n</size>",
            "<color=#FCFC75><size=24>ダイヤ</size><size=18>10個</size></color>",
            "<size=20><color=#FFFFFF>120円</color></size>",
            "<size=14><color=#B6E6C2>長い待ち時間を\nダイヤで短縮！\n</color>\n</size>",
            "<color=#FCFC75><size=24>ダイヤ</size><size=18>50個</size></color>",
            "<size=20><color=#FFFFFF>490円</color></size>",
            "<size=14><color=#B6E6C2>少しお得な\n並盛りセット！\n</color>\n</size>",
            "<color=#FCFC75><size=24>ダイヤ</size><size=18>110個</size></color>",
            "<size=20><color=#FFFFFF>980円</color></size>",
            "<size=14><color=#B6E6C2>さらにお得な\n大盛りセット！\n</color>\n</size>",
            "<color=#FCFC75><size=24>ダイヤ</size><size=18>250個</size></color>",
            "<size=20><color=#FFFFFF>1840円</color></size>",
            "<size=13><color=#B6E6C2>まとめ買いで超お得！\n増し増し潤沢セット\n</color>\n</size>",
            "",
            "",
            "",
            "<size=24><color=#FF0085>建物パック</color></size>",
            "<color=#000000><size=15>620円  </size><size=20>490円</size></color>",
            "<size=14><color=#FF4E00>[SSR] 御神木\n[SR] おみくじ屋\nおまけダイヤ×20</color>\n</size>",
            "<size=14><color=#FF0085>【ショップ限定品】</color></size>",
            "<color=#000000><size=15>御神木  </size><size=20>370円</size></color>",
            "<size=14><color=#FF0085>【ショップ限定品】</color></size>",
            "<color=#000000><size=12>おみくじ屋  </size><size=20>250円</size></color>",
            "買う",
            "購入の復元",
            "すでに確率UP済みです",
            "すでに購入済みです",
            "在庫切れです",
            "すでに復元済みです",
            "バラで2点以上購入済みのため\nこの商品を買うことはできません",
            "復元が完了しました",
            "<color=#F15311>チュートリアル</color>\n[ その１ ]\n参拝者がお参りする様子を眺めましょう",
            "<color=#F15311>チュートリアル</color>\n[ その２ ]\n敵を倒して建物を獲得しましょう\n(右下のボタンからスタート)",
            "この機能は<color=#F15311>チュートリアル</color>\n完了後に解放されます",
            "この機能は<color=#F15311>チュートリアル</color>\n[その２]で解放されます",
            "この機能は<color=#F15311>Lv.25</color>の\n水源解放後に有効になります",
            "<color=#F15311>おめでとうございます！</color>\nチュートリアルが完了しました\nここから先はあなただけの神社を\n自由に作っていきましょう",
            "楽しい",
            "楽しくない",
            "ゲームを楽しめていますか？",
            "評価する",
            "今はしない",
            "もしよければストアで\n<color=#F15311>レビューや評価</color>をいただけると\n開発の励みになります",
            "箱庭神社、運営中！ #箱庭神社",
            "動画の読み込みに失敗しました",
            "この建物は<color=#F15311>工事中</color>のため撤去できません",
            "提供割合",
            "http://shrine-studio.example/jinja_odds.html",
            "<color=#F15311>大工</color>の空きがないため開始できません\n\n別のマップで工事をしている大工を\n解放してください",
            "  PIXEL SHRINE - JINJA   <size=11>Ver.{0}</size>",
            "初期化",
            "第<color=#F15311>{0}</color>マップを初期化しますか？\n\n・建物や樹木は倉庫に撤去されます\n・地形はデフォルト状態になります",
            "プレゼント",
            "大工整合",
            "ライセンス",
            "倉庫整合",
            "デバッグ",
            "-",
            "<color=#F15311>大工</color>を整合しました",
            "全て受け取り済みです",
            "【不具合のお詫び】\n<color=#F15311>宝玉×12、ダイヤ×50</color>\nを受け取りました",
            "<color=#F15311>倉庫</color>を整合しました",
            "音楽",
            "効果音",
            "♪",
            "水神鏡 (壱)",
            "水神鏡 (弐)",
            "水神鏡 (参)",
            "水神鏡 (肆)",
            "水神鏡 (伍)",
            "水神の宿りし神器。\n水を吸い込むことで鏡を作り出し\n神獣の進路を変える。",
            "端末の時間が合っていません。",
            "黒馬召喚",
            "【黒馬召喚】\n\n戦闘開始から<color=#F15311>55秒後</color>に黒馬を召喚する。\n" +
            "神社の総護力に応じたダメージを与える。\n" +
            "敵の向きによりダメージ量が変わる。",
            "黒馬",
            "アプリを再起動すると\n言語が変更されます。",
            "SPEED X 1",
            "SPEED X 3",
            "SPEED X 6",
            "【倍速記念プレゼント】\n<color=#F15311>ダイヤ×10</color>\nを受け取りました",
            "本宮守護",
            "【本宮守護】\n\n自分のLvが上がるとごに\n本宮の<color=#F15311>護力</color>も増加する。",
            "本宮守護プラス",
            "【本宮守護プラス】\n\n<color=#F15311>本宮守護</color>の効果が増加する",
            "一緒に散歩",
            "【一緒に散歩】\n\n他の住人と<color=#F15311>一緒</color>に散歩する。",
            "「<color=#F15311>心石</color>」が足りません\n\n必要数: <color=#F15311>{0}</color>\n所持数: <color=#000000>{1}</color>",
            "散歩先に<color=#F15311>道</color>が繋がっていません",
            "<color=#F15311>定位置</color>に戻りました。",
            "この機能は<color=#F15311>Lv." + 80 + "</color>で有効になります",
            "挑戦",
            "動画で+1",
            "本日視聴済み",
            "本日あと <color=#ff9314>{0}</color> 回",
            "イベントチケットがありません\n次の<color=#F15311>チケット</color>獲得まであと\n",
            "このイベントは<color=#F15311>クリア済み</color>です",
            "\n<color=#21ff11>Lv.{0}</color>",
            "\n<color=#21ff11>完封</color>",
            "冥府の王",
            "冥府の王",
            "<size=13>幽界の亡者を束ねし古の王。\n各地に分霊を遣わし領土拡大を企む。\n祟り神とは旧知の仲。</size>",
            "<color=#F15311>心石</color>{0}個を獲得しました",
            "10倍速は<color=#F15311>ショップ</color>で購入できます",

            "<size=19><color=#FCFC75>(第2弾)\n３点パック</color></size>",
            "<size=15><color=#FFFFFF>750円  </color></size><size=20><color=#FF0029>370</color><color=#FFFFFF>円</color></size>",
            "<size=14><color=#B6E6C2>戦闘10倍速、\n金貨UP、祈りUP\nの3点パック</color>\n</size>",
            "<size=20><color=#FCFC75>戦闘\n10倍速</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<size=11><color=#B6E6C2>一度のみ購入可\n(第2弾)3点パックを\n購入しても在庫\nがなくなります</color>\n</size>",
            "<size=20><color=#FCFC75>金貨UP</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<size=11><color=#B6E6C2>施設(Lv.16以上)の\n金貨獲得量が\n通常の30%UP！\n一度買えば永続</color>\n</size>",
            "<size=20><color=#FCFC75>祈りUP</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<size=11><color=#B6E6C2>施設(Lv.16以上)の\n祈り獲得量が\n通常の30%UP！\n一度買えば永続</color>\n</size>",
            "バラで2点以上購入済みのため\nこの商品を買うことはできません",

            "(+)",
            "(C)",
            "(P)",
        };

        /// <summary>
        /// Chinese strings used when LANG_CN is selected, including Init's default. They run from 0
        /// to 336 like enTexts, and several link entries differ from the other arrays, including
        /// 190, which has no {0} placeholder.
        /// </summary>
        public static string[] cnTexts = new string[] {
            "树木最多可以设置<color=#F15311>" + 2000 + "</color>棵，\n\n请先移除其他树木。",
            "稀有度为R的设施最多可以设置<color=#F15311>" + 40 + "</color>个，\n\n请先拆除其他设施。",
            "稀有度为SR的设施最多可以设置<color=#F15311>" + 15 + "</color>个，\n\n请先拆除其他设施。",
            "稀有度为SSR的设施最多可以设置<color=#F15311>" + 7 + "</color>个，\n\n请先拆除其他设施。",
            "<color=#F15311>木匠</color>没有空档，\n\n要使用钻石立刻完成施工使木匠有空档吗？",
            "好",
            "取消",
            "是",
            "否",
            "想要",
            "不要",
            "「<color=#F15311>金币</color>」不足\n\n需要数: <color=#F15311>",
            "</color>\n持有数: <color=#000000>",
            "</color>",
            "「<color=#F15311>愿力</color>」不足\n\n需要数: <color=#F15311>",
            "</color>\n持有数: <color=#000000>",
            "</color>", 
            "要使用<color=#F15311>钻石</color>立刻完成吗？",
            "<color=#F15311>钻石</color>不足\n\n要购买钻石吗？",
            "「<color=#F15311>宝玉</color>」不足\n\n需要数: <color=#F15311>",
            "</color>\n持有数: <color=#000000>",
            "</color>",
            "要使用<color=#F15311>宝玉</color>突破界限吗？",
            
            " - ",
            "正殿",
            "安倍晴明 (兄)",
            "命 (妹)",
            "小黑 (狗)",
            "小次郎",
            "樱",
            "玄翁斋",
            "夕颜",
            "景虎 (猫)",
            "鸟居",
            "大鸟居",
            "作祟神",
            "凶暴作祟神",

            "正在保存...",
            "正在读取...",
            "这是<color=#F15311>尚未解锁</color>的角色",
            "配置",
            "等级提升",
            "Lv.",
            "解锁",
            "通过事件解锁",
            "已到达<color=#F15311>最高等级</color>\n好厉害！",
            "姓名: ",
            "<color=#1D9857>Max:</color> ",
            "Lv. ",
            "愿力获得量(1小时): ",
            "Lv.",
            "解锁: ",
            "<color=#E88927>技能",
            ": </color>",
            "召唤神马",
            "【召唤神马】\n\n从战斗开始<color=#F15311>30秒后</color>召唤神马。\n" +
            "根据神社的总加护力造成伤害。\n" +
            "根据敌人的朝向伤害会有所不同。",
            "召唤神兔",
            "【召唤神兔】\n\n从战斗开始<color=#F15311>10秒后</color>召唤神兔。\n" +
            "根据神社的总加护力造成伤害。\n" +
            "据敌人的朝向伤害会有所不同。\n" +
            "注意不要击中同伴。",
            "正殿力量提升",
            "【正殿力量中提升】\n\n正殿的加护力和资源获得量增加<color=#F15311>5%</color>",
            "正殿力量大提升",
            "【正殿力量大提升】\n\n正殿的加护力和资源获得量增加<color=#F15311>10%</color>",
            "正殿力量小提升",
            "【正殿力量小提升】\n\n正殿的加护力和资源获得量增加<color=#F15311>2%</color>",
            "木匠+1",
            "【木匠+1】\n\n<color=#F15311>木匠</color>的最大人数增加1人",
            " - ",
            " - ",

            "神树",
            "神石",
            "洁身亭",
            "洁身亭",
            "神乐殿 (一)",
            "神乐殿 (二)",
            "社务所",
            "绘马架",
            "随神门",
            "神门",
            "三重塔",
            "茶屋",
            "末社",
            "摄社",
            "神门",
            "神签屋",
            "大神门",
            "加护力: ",
            "金币获得量(1小时): ",
            " - ",
            " - ",
            "犬神后裔，本领高强的武士。\n他的剑甚至能退神魔。",
            "好奇心旺盛的普通小姑娘。\n被猫神附身，长出了猫耳。",
            "统领大千世界的妖狐血族。\n传闻实力是整个仙界最强的。",
            "沉迷俳句性情温和的老爷爷。\n在幽灵乡经营茶具。",
            "来自暗黑界的作祟神。\n击退后能够提升神社等级。",
            "偶尔前来的凶暴作祟神。\n击退报酬必定为稀有度R以上的设施。",
            
            "石狮",
            "稻荷神",
            "红灯笼",
            "石灯笼",
            "鹿威",
            "告示牌",
            "设置在建筑物旁，\n将会发生自然加成效果。\n(对一个建筑只生效一次)",
            "翠绿的树",
            "新绿的树",
            "这棵树",
            "是什么树",
            "喜欢的树",
            "橙色树",
            "红色树",
            "樱树",
            "白色树",
            "雪树",
            "新绿杉树",
            "杉树",
            "草丛",
            "黄色野花",
            "蓝色野花",
            "红色野花",
            "紫色野花",
            "入口",
            "神社入口。",
            "散歩道",
            "喜欢的散步路线。",
            "一之泉",
            "会涌出大量泉水。",
            "二之泉",
            "会涌出清澈泉水。",
            "三之泉",
            "会涌出美味泉水。",
            "四之泉",
            "会涌出神圣泉水。",

            "<color=#1111FF>驱除失败…</color>\n\n<color=#F15311>提示1: </color>通过提升建筑物等级\n来提升加护力吧。",
            "<color=#1111FF>驱除失败…</color>\n\n<color=#F15311>提示2: </color>在建筑物旁设置草木，\n获得加成效果吧。",
            "<color=#1111FF>驱除失败…</color>\n\n<color=#F15311>提示3: </color>通过提升角色等级\n来召唤神兽吧。",
            "吠叫",
            "【吠叫】\n\n从战斗开始<color=#F15311>20秒后</color>突然吠叫，\n令敌人惊恐。对前方2格有效。",
            "神马",
            "凤凰",
            "神兔",
            "【创造】",
            "概率提升",
            "概率已提升",
            "执行",
            "配置",
            "好",
            "还有<color=#F15311>",
            "次</color>",
            "以上确定！",
            "这次<color=#F15311>",
            "</color>以上确定！",
            "\n击退强敌时报酬必定为稀有度R以上的设施。",
            "剩余",
            "入口到正殿的<color=#F15311>道路</color>\n没有连通，无法开始。",
            "散步按钮在<color=#F15311>宠物(狗)</color>\n成为同伴后解锁。",
            "离开期间积攒到的",
            "【金币】<color=#F15311>",
            "</color>\n【愿力】<color=#F15311>",
            "</color>",
            "获得",
            "观看视频x2",
            "获得",
            "<color=#F15311>登录奖励</color>",
            "【<color=#23C02A>宝玉</color>】",
            " 个\n【<color=#39B0C0>钻石</color>】",
            " 个",
            "收取",
            "今天已收取",            
            "通过召唤凤凰获得机会",
            "【金币】<color=#F15311>",
            "</color>\n【愿力】<color=#F15311>",
            "</color>",
            "不要",
            "观看视频",
            "召唤",
            "距离下次召唤<color=#F15311>凤凰</color>还有\n",
            "总加护力: ",
            "金币获得(1小时): ",
            "愿力获得(1小时): ",
            "商店",
            "【隐私条款】",
            "已选定",
            "准备完毕",
            "Lv.",
            "\n解锁",
            "壹",
            "贰",
            "★",
            "？",
            "〓",
            "者",
            "http://publisher.example/",
            "market://details?id={0}",
            "http://publisher.example/",
            "http://publisher.example/",
            "http://publisher.example/",
            "http://publisher.example/static/PrivacyPolicy.html",
            "<size=14><color=#FF0029>优惠！</color></size>",
            "<size=14><color=#FF0029>限定！</color></size>",
            "<size=12><color=#FFFFFF>今天还有",
            "次</color></size>",
            "<size=12><color=#000000>剩余",
            "个</color></size>",
            "<size=18><color=#000000>----------------</color></size>",
            "<size=18><color=#000000>----------</color></size>",
            "<size=24><color=#FCFC75>３件套装</color></size>",
            "<size=15><color=#FFFFFF>750円  </color></size><size=20><color=#FF0029>370</color><color=#FFFFFF>円</color></size>",
            "<size=14><color=#B6E6C2>木匠＋1、凤凰报酬提升\n高稀有度概率提升的\n3件套装。</color>\n</size>",
            "<size=20><color=#FCFC75>木匠＋1</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<size=11><color=#B6E6C2>仅限购买一次的。\n购买3件套装后，\n库存也会清空。</color>\n</size>",
            "<size=20><color=#FCFC75>高稀有度\n概率提升</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<color=#B6E6C2><size=12>SSR:0.5→2%\nSR:1→4%\nR:5→10%</size><size=11>\n购买后永久有效。\n</size></color>",
            "<size=20><color=#FCFC75>凤凰报酬提升</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<size=11><color=#B6E6C2>召唤凤凰的报酬\n比平时提升30%！\n购买后永久有效。</color>\n</size>",
            "<color=#FCFC75><size=24>宝玉</size><size=18>3个</size></color>",
            "<size=20><color=#FFFFFF>120円</color></size>",
            "<size=14><color=#B6E6C2>使用宝玉突破界限！\n每天可以购买1次，\n每天9时重置。</color>\n</size>",
            "<color=#FCFC75><size=24>钻石</size><size=18>10个</size></color>",
            "<size=20><color=#FFFFFF>120円</color></size>",
            "<size=14><color=#B6E6C2>使用钻石\n缩短漫长的等待时间！\n</color>\n</size>",
            "<color=#FCFC75><size=24>钻石</size><size=18>50个</size></color>",
            "<size=20><color=#FFFFFF>490円</color></size>",
            "<size=14><color=#B6E6C2>小幅度优惠的\n普通套装！\n</color>\n</size>",
            "<color=#FCFC75><size=24>钻石</size><size=18>110个</size></color>",
            "<size=20><color=#FFFFFF>980円</color></size>",
            "<size=14><color=#B6E6C2>更加优惠的\n大套装！\n</color>\n</size>",
            "<color=#FCFC75><size=24>钻石</size><size=18>250个</size></color>",
            "<size=20><color=#FFFFFF>1840円</color></size>",
            "<size=13><color=#B6E6C2>超级优惠！\n奢华套装！\n</color>\n</size>",
            "",
            "",
            "",
            "<size=24><color=#FF0085>建筑套装</color></size>",
            "<color=#000000><size=15>620円  </size><size=20>490円</size></color>",
            "<size=14><color=#FF4E00>[SSR] 神树\n[SR] 神签屋\n赠送钻石×20。</color>\n</size>",
            "<size=14><color=#FF0085>【商店限定品】</color></size>",
            "<color=#000000><size=15>神树  </size><size=20>370円</size></color>",
            "<size=14><color=#FF0085>【商店限定品】</color></size>",
            "<color=#000000><size=12>神签屋  </size><size=20>250円</size></color>",
            "购买",
            "恢复已购买的物品",
            "概率已提升",
            "已购买",
            "售空",
            "已恢复",
            "已分开购买2件以上，\n无法购买更多该商品。",
            "已恢复",
            "<color=#F15311>教程</color>\n[ 一 ]\n先看看参拜者的参拜状况吧！",
            "<color=#F15311>教程</color>\n[ 二 ]\n打倒敌人获取建筑物吧！\n(点击右下角的按钮开始)",
            "这个功能将在<color=#F15311>教程</color>\n结束后解锁。",
            "这个功能将在<color=#F15311>教程</color>\n[二]中解锁。",
            "这个功能将在<color=#F15311>Lv.25</color>\n水源解锁后开放。",
            "<color=#F15311>恭喜！</color>\n您已经完成了全部教程。\n接下来就自由建造一个\n只属于自己的神社吧！",
            "好玩",
            "不好玩",
            "您觉得本游戏好玩吗？",
            "评价",
            "以后再说",
            "如果方便，希望您能到商店\n写下对本游戏的<color=#F15311>评价</color>，这将对开发工作带来极大鼓励。\n",
            "箱庭神社营业中！ #箱庭神社",
            "视频读取失败",
            "这个建筑物<color=#F15311>正在建造中</color>，无法拆除。",
            "提供概率",
            "http://publisher.example/",
            "<color=#F15311>木匠</color>没有空档，无法开始。\n\n请将其他地图中\n正在工作的木匠解放出来。",
            "     像素神庙      <size=11>Ver.{0}</size>",
            "初始化",
            "要将第<color=#F15311>{0}</color>个地图初始化吗？\n\n·建筑物、树木将会回收到仓库，\n·地形将会恢复初始状态。",
            "礼物",
            "木匠整合",
            "许可",
            "仓库整合",
            "-",
            "-",
            "<color=#F15311>木匠</color>已整合。",
            "已全部收取",
            "【Bug补偿】\n已收取\n<color=#F15311>宝玉×12、钻石×50</color>。",
            "<color=#F15311>仓库</color>已整合。",
            "音乐",
            "效果音",
            "♪",
            "水神镜 壹",
            "水神镜 贰",
            "水神镜 叁",
            "水神镜 肆",
            "水神镜 伍",
            "寄宿着水神的神器。\n通过吸取水资源制作出的镜子，\n能够改变神兽的前进路线。",
            "终端时间不一致。",
            "召唤黑马",
            "【召唤黑马】\n\n从战斗开始<color=#F15311>55秒后</color>召唤黑马。\n" +
            "根据神社的总加护力造成伤害。\n" +
            "根据敌人的朝向伤害会有所不同。",
            "黑马",
            "再次启动游戏\n语言将会变更。",
            "1倍速",
            "3倍速",
            "6倍速",
            "【倍速纪念礼物】已收取\n<color=#F15311>钻石×10</color>。",
            "正殿守护",
            "【正殿守护】\n\n随着自己的Lv提高，\n正殿的<color=#F15311>护力</color>也会增加。",
            "正殿守护+",
            "【正殿守护+】\n\n<color=#F15311>正殿守护</color>的效果提升",
            "一起散步",
            "【一起散步】\n\n与其他居民<color=#F15311>一起</color>散步。",
            "「<color=#F15311>心石</color>」不足\n\n需要数: <color=#F15311>{0}</color>\n持有数: <color=#000000>{1}</color>",
            "散步路线的<color=#F15311>道路</color>没有连通",
            "已回到<color=#F15311>初始位置</color>。",
            "这个功能将在<color=#F15311>Lv." + 80 + "</color>后解锁。",
            "挑战",
            "观看视频+1",
            "今天已观看",
            "今天还有 <color=#ff9314>{0}</color> 次",
            "没有事件票券，\n距离下一次获得<color=#F15311>票券</color>还有\n",
            "该事件<color=#F15311>已完成</color>",
            "\n<color=#21ff11>Lv.{0}</color>",
            "\n<color=#21ff11>完封</color>",
            "冥府之王",
            "冥府之王",
            "<size=13>管束幽界亡者的古王。\n向各地派遣分灵企图扩大领土。\n与作祟神是老相识。</size>",
            "已获得{0}个<color=#F15311>心石</color>。",
            "10倍速可以在<color=#F15311>商店</color>中购买。",

            "<size=19><color=#FCFC75>(第2弹)\n３件套装</color></size>",
            "<size=15><color=#FFFFFF>750円  </color></size><size=20><color=#FF0029>370</color><color=#FFFFFF>円</color></size>",
            "<size=14><color=#B6E6C2>战斗10倍速、\n金币提升、愿力提升\n的3件套装。</color>\n</size>",
            "<size=20><color=#FCFC75>战斗\n10倍速</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<size=11><color=#B6E6C2>仅限购买一次。\n购买(第2弹)3件套装后，\n库存也会清空。</color>\n</size>",
            "<size=20><color=#FCFC75>金币提升</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<size=11><color=#B6E6C2>设施(Lv.16以上)的\n金币获得量\n比平时提升30%！\n购买后永久有效。</color>\n</size>",
            "<size=20><color=#FCFC75>愿力提升</color></size>",
            "<size=19><color=#FFFFFF>250円</color></size>",
            "<size=11><color=#B6E6C2>设施(Lv.16以上)的\n愿力获得量\n比平时提升30%！\n购买后永久有效。</color>\n</size>",
            "已单独购买2件以上，\n无法购买该商品",

            "(+)",
            "(C)",
            "(P)",
        };

        /// <summary>
        /// Wires the three arrays into textsList and then selects a language. It must run before
        /// any Get. Calling it again just rebinds the same array references and changes the
        /// selection. The default argument and an explicit LANG_NONE both end up selecting LANG_CN.
        /// </summary>
        public static void Init(int lang = LANG_NONE) {
            // Slot LANG_NONE gets enTexts as well, so that textsList has no null slot after Init
            // and a later SetLang(LANG_NONE) still reads English.
            textsList[LANG_NONE] = enTexts;
            textsList[LANG_EN] = enTexts;
            textsList[LANG_CN] = cnTexts;
            textsList[LANG_JP] = jpTexts;

            // Only LANG_NONE is replaced. For example, Init() and Init(0) both select LANG_CN (2),
            // while Init(3) keeps Japanese; other values pass through unchecked.
            if (lang == LANG_NONE)
            {
                lang = LANG_CN;
            }
            // Runs after textsList is filled, so the selection is never left pointing at an empty
            // slot once Init returns.
            SetLang(lang);
        }
        
        /// <summary>
        /// Stores the value without checking it. Any value outside 0 to 3 makes the next Get throw
        /// IndexOutOfRangeException on textsList rather than failing here, and nothing in this
        /// class saves the choice.
        /// </summary>
        public static void SetLang(int lang)
        {
            selectedLang = lang;
        }

        /// <summary>
        /// Returns the entry at index in the array for the selected language, looked up afresh on
        /// each call. Entries that contain {0} or {1} come back unformatted, and fragment entries
        /// come back without their closing tags.
        /// </summary>
        public static string Get(int index)
        {
            // Depends on Init having filled textsList and on selectedLang being from 0 to 3.
            // Otherwise this line throws IndexOutOfRangeException, or the next line throws
            // NullReferenceException.
            string[] texts = textsList[selectedLang];
            // Guards only the upper end. For enTexts, with 337 entries, index 337 gives an empty
            // result, while a negative index passes this test and throws IndexOutOfRangeException
            // on the final read.
            if (texts.Length <= index)
            {
                // Out-of-range positions produce an empty label rather than an error, which looks
                // the same as the deliberately empty entries 231 to 233.
                return "";
            }
            return texts[index];
        }
    }
}
