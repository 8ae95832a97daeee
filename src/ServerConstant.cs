/// <summary>
/// Shared vocabulary between the client and the game server. Short numeric strings name server
/// commands and data fields, and integer codes describe missions and room filters. TournamentScene
/// sends TOURNAMENT_INFO as the command of an extension request, so a value here has to match what
/// the server expects. The strings fall into ranges: 0 to 75 for account, lobby, friend and room
/// search, 100 to 137 for seat and game state, 150 to 207 for in-room events, and 998 to 999 for
/// errors.
/// </summary>
public class ServerConstant
{
    /// <summary>
    /// Each string must stay unique within this set, or two names become the same value when sent.
    /// </summary>
    public const string KEEP_ALIVE = "0";
    public const string TIME = "1";
    public const string CARDS = "2";
    public const string COINS = "3";
    public const string USER_DATA = "4";
    public const string USER_ID = "5";
    public const string GAME_SERVER_HOST = "6";
    public const string NICKNAME = "7";
    public const string GENDER = "8";
    public const string EXP = "9";
    public const string LEVEL = "10";
    public const string USER_LIST = "11";
    public const string IS_ROOM_DELETED = "12";
    public const string SENDER_ID = "13";
    public const string MESSAGE = "14";
    public const string EXPRESION_ID = "15";
    public const string IS_ONLINE = "16";
    public const string IS_FRIEND = "17";
    public const string IS_GUEST = "18";
    public const string IS_APPROVED = "19";
    public const string IS_PLAYING_GAME = "20";
    public const string IS_SUCCESS = "21";
    public const string STOP_RECONNECT = "22";
    public const string TOTAL_FRIENDS = "23";
    public const string IS_RECOMMENDED = "24";
    public const string SERVER_TIME = "25";
    /// <summary>
    /// The range pair sits next to the room count and the room commands, so the search block runs
    /// in consecutive numbers.
    /// </summary>
    public const string MINIMUM_RANGE = "26";
    public const string MAXIMUM_RANGE = "27";
    public const string TOTAL_ROOMS = "28";
    public const string ROOM_INFO_CHANGED = "29"; // 방 정보가 변경되었는가?
    public const string CREATE_ROOM = "30";
    public const string QUICK_PLAY = "31";
    public const string FIND_ROOM = "32";
    public const string JOIN_ROOM = "33";
    public const string LIST_ROOM_KEYS = "34";
    public const string CHECK_IS_IN_GAME_ROOM = "35";
    public const string UPDATE_USER_DATA = "36";
    public const string FIND_ROOM_WITH_RANGE = "37";
    public const string DISPLAY_SOME_USERS = "38";
    public const string ADD_FRIEND_REQUEST = "39";
    public const string GET_FRIEND_REQUEST = "40";
    public const string RESULT_FRIEND_REQUEST = "41";
    public const string LIST_MY_FRIENDS = "42";
    public const string DELETE_FRIEND = "43";
    public const string SEARCH_USER = "44";
    public const string ACCEPT_ALL_FRIEND_REQUEST = "45";
    public const string APPROVED_FRIEND_REQUEST = "46";
    public const string SEND_COIN_TO_USER = "47";
    /// <summary>
    /// TOURNAMENT_INFO at 75 closes this block. PLAY_TOURNAMENT, ROOM_KEY and the room filter keys
    /// sit between 48 and 75.
    /// </summary>
    public const string PLAY_TOURNAMENT = "48"; // 토너 확인창에서 확인을 누르면 방에 입장함
    public const string EXIT_FIND_ROOM = "49"; // 방찾기 exit하겟음
    public const string ROOM_KEY = "50";
    public const string BASE_BET = "51";
    public const string HAS_MISSION = "52";
    public const string WINNER_ONLY = "53";
    public const string ROOM_TO_ENTER = "54";
    public const string IS_HIDDEN_ROOM = "55";
    public const string TOTAL_USERS_IN_ROOM = "56"; // 방 참가 유저수
    public const string IS_ROOM_PLAYING = "57"; // 게임중인방을 보여줌
    public const string REWARD_TYPE = "58";
    public const string FRIEND_ROOM_ONLY = "59";
    public const string MISSION_TYPE = "60";
    public const string IS_EXTRA_RULE = "61";
    public const string MAXIMUM_ROOM_PLAYER = "62";
    public const string VIP_ROOM = "63";
    public const string FAST_ROOM = "64";
    public const string SEARCH_SPPED_TYPE = "65";
    public const string SEARCH_CAPACITY_TYPE = "66";
    public const string TOTAL_VIP_ROOM = "67";
    public const string TARGET_ID = "68";
    public const string LUCKY_BONUS = "69";
    public const string TOURNAMENT_ROUND = "70";
    public const string TOURNAMENT_ROOM = "71";
    public const string IS_TOURNAMENT = "72";
    public const string HAS_TOURNAMENT_BUFF = "73";
    public const string CURRENT_TOURNAMENT_PLAYER = "74";
    /// <summary>
    /// TournamentScene.Start sends this as the command name with an empty SFSObject as the payload.
    /// </summary>
    public const string TOURNAMENT_INFO = "75";

    /// <summary>
    /// Values 76 to 99 are unused, so this block starts fresh at 100.
    /// </summary>
    public const string TURN = "100";
    public const string ROUND = "101";
    public const string MATCH = "102";
    /// <summary>
    /// The seat keys are consecutive, so seat n in a group is the base plus n minus 1; USER_SEAT_3
    /// is 103 + 2 = 105.
    /// </summary>
    public const string USER_SEAT_1 = "103";
    public const string USER_SEAT_2 = "104";
    public const string USER_SEAT_3 = "105";
    public const string USER_SEAT_4 = "106";
    public const string NICKNAME_SEAT_1 = "107";
    public const string NICKNAME_SEAT_2 = "108";
    public const string NICKNAME_SEAT_3 = "109";
    public const string NICKNAME_SEAT_4 = "110";
    public const string GENDER_SEAT_1 = "111";
    public const string GENDER_SEAT_2 = "112";
    public const string GENDER_SEAT_3 = "113";
    public const string GENDER_SEAT_4 = "114";
    public const string SEAT_INDEX = "115";
    public const string SEATS_INFO = "116";
    /// <summary>
    /// These single keys split the seat groups, so the level group below starts later at 124.
    /// </summary>
    public const string IS_WAIT_NEXT_GAME = "117";
    public const string MISSION = "118";
    public const string MISSION_ID = "119";
    public const string MISSION_OBTAIN = "120";
    public const string TOTAL_CARDS_LEFT = "121";
    public const string IS_USER_PASSED = "122";
    public const string IS_RECONNECT = "123";
    /// <summary>
    /// LEVEL_SEAT_n equals 123 + n.
    /// </summary>
    public const string LEVEL_SEAT_1 = "124";
    public const string LEVEL_SEAT_2 = "125";
    public const string LEVEL_SEAT_3 = "126";
    public const string LEVEL_SEAT_4 = "127";
    public const string IS_VIP = "128";
    /// <summary>
    /// VIP_n equals 128 + n, and SA_n below equals 133 + n, each group just after its flag key.
    /// </summary>
    public const string VIP_1 = "129";
    public const string VIP_2 = "130";
    public const string VIP_3 = "131";
    public const string VIP_4 = "132";
    public const string SUPER_ADMIN = "133";
    public const string SA_1 = "134";
    public const string SA_2 = "135";
    public const string SA_3 = "136";
    public const string SA_4 = "137";

    /// <summary>
    /// Values 138 to 149 are unused, and the event block starts at 150.
    /// </summary>
    public const string USER_ENTER_ROOM = "150";
    public const string USER_LEAVE_ROOM = "151";
    public const string WAIT_FOR_OTHER_USER = "152";
    public const string WAIT_FOR_NEXT_ROUND = "153";
    public const string ROOM_INFORMATION = "154";
    public const string COUNTDOWN_START_GAME = "155";
    public const string SHUFFLE_CARD = "156";
    public const string NEW_TURN = "157";
    public const string PLAY_CARD = "158";
    public const string PASS_TURN = "159";
    public const string NUMBER_CARD_LEFT = "160";
    public const string GAIN_MISSION = "161";
    public const string BANKRUPT_LEAVE = "162";
    public const string CURRENT_GAME_INFO = "163";
    public const string CURRENT_SEAT = "164";
    /// <summary>
    /// The last-card keys for seats 1 to 4 equal 164 + n.
    /// </summary>
    public const string SEAT_1_LAST_PlAYING_CARD = "165";
    public const string SEAT_2_LAST_PlAYING_CARD = "166";
    public const string SEAT_3_LAST_PlAYING_CARD = "167";
    public const string SEAT_4_LAST_PlAYING_CARD = "168";
    public const string MY_SEAT = "169";
    public const string MY_CARDS = "170";
    public const string TOTAL_PLAY_CARDS = "171";
    public const string INVITE_GET_USERS = "172";
    public const string INVITE_FRIEND_ONLY = "173";
    public const string INVITE_TO_GAME = "174";
    public const string IS_LEVEL_UP = "175";
    public const string MY_CURRENT_CARDS = "176";
    public const string DECO_ID = "177";
    public const string BUY_DECO = "178";
    public const string GET_DECO = "179";
    public const string SEND_ROOM_MESSAGE = "180";
    public const string GET_ROOM_MESSAGE = "181";
    public const string SEND_ROOM_EXPRESION = "182";
    public const string GET_ROOM_EXPRESION = "183";
    public const string CURRENT_SPECIAL_HAND = "184";
    public const string PREVIOUS_SPECIAL_HAND = "185";
    public const string GET_SPECIAL_HAND = "186";
    public const string DRAGON_CARDS = "187";
    public const string PREV_MISSION = "188";
    public const string CURRENT_MISSION = "189";
    public const string PLAYING_USER_ID = "190";
    public const string PLAYING_SEAT = "191";
    public const string PLAYING_STATUS = "192";
    public const string PLAYING_CARDS = "193";
    public const string GAIN_COIN = "194";
    /// <summary>
    /// RANK_n equals 194 + n, so RANK_4 is 198, right before DRAGON_RESULT.
    /// </summary>
    public const string RANK_1 = "195";
    public const string RANK_2 = "196";
    public const string RANK_3 = "197";
    public const string RANK_4 = "198";
    public const string DRAGON_RESULT = "199";
    public const string GAME_RESULT = "200";
    public const string IN_ROOM_ERROR = "201";
    public const string DRAGON_MODIFIER = "202";
    public const string IS_LAST_TURN = "203";
    public const string KICK_USER = "204";
    public const string CANCEL_KICK = "205";
    public const string YOU_GOT_KICKED = "206";
    /// <summary>
    /// COLLECT_TOURNAMENT_FEE at 207 is the highest value outside the error pair.
    /// </summary>
    public const string COLLECT_TOURNAMENT_FEE = "207";


    /// <summary>
    /// The error keys sit far above every other range, at 998 and 999.
    /// </summary>
    public const string ERROR_CODE = "998";
    public const string ERROR_MESSAGE = "999";

    /// <summary>
    /// Mission codes are plain ints, unlike the string keys above: 0 means no mission and 1 to 9
    /// each name one hand.
    /// </summary>
    public const int MISSION_NONE = 0;
    public const int MISSION_DOUBLE_JACKS = 1;
    public const int MISSION_DOUBLE_QUEENS = 2;
    public const int MISSION_DOUBLE_KINGS = 3;
    public const int MISSION_DOUBLE_ACES = 4;
    public const int MISSION_BIG_2 = 5;
    public const int MISSION_STRAIGHT = 6;
    public const int MISSION_FLUSH = 7;
    public const int MISSION_FULL_HOUSE = 8;
    public const int MISSION_FOUR_OF_KIND = 9;

    /// <summary>
    /// In each of the four filter groups that follow, -1 means ALL, and 0 is the first real choice.
    /// </summary>
    public const int REWARD_TYPE_ALL = -1;
    public const int REWARD_TYPE_REGULAR = 0; // 기본 방스타일
    public const int REWARD_TYPE_WINNER_ONLY = 1; // 1등에게만 베이스벳을 받음 - 벌쭉 시스템

    public const int MISSION_TYPE_ALL = -1;
    /// <summary>
    /// NO_MISSION and HAS_MISSION map to 0 and 1, like a false and true flag.
    /// </summary>
    public const int MISSION_TYPE_NO_MISSION = 0;
    public const int MISSION_TYPE_HAS_MISSION = 1;

    public const int ROOM_SPEED_TYPE_ALL = -1;
    /// <summary>
    /// Speed uses 0 for normal rooms and 1 for fast rooms.
    /// </summary>
    public const int ROOM_SPEED_TYPE_NORMAL = 0;
    public const int ROOM_SPEED_TYPE_FAST = 1;

    public const int ROOM_CAPACITY_TYPE_ALL = -1;
    /// <summary>
    /// Capacity codes don't equal the seat counts: 0 means four players and 1 means three.
    /// </summary>
    public const int ROOM_CAPACITY_TYPE_4 = 0;
    public const int ROOM_CAPACITY_TYPE_3 = 1;
}
