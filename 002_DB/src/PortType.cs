/// <summary>
/// Holds compile-time string constants used as request and push identifiers. Request values take
/// the form of a prefix, a colon and an action name. The push values starting at PUSH_JOB_COMPLETE
/// have no colon. Because each value is const, it is copied into referencing code at compile time,
/// so changing a value requires rebuilding every caller. Several constants share a value, which
/// matters wherever these strings serve as switch case labels or dictionary keys.
/// </summary>
public class PortType
{
  /// <summary>
  /// Comparisons against these values are exact. C# string equality is ordinal and case-sensitive,
  /// so prefixes that differ only in letter case, which appear in several places below, give
  /// different identifiers.
  /// </summary>
  public const string DEBUG_SET_TIMER = "Debug:setTimer";
  public const string PAYMENT_GET_PACKAGE = "Payment:getPackage";
  public const string CITY_ADD_OBJECT = "City:addObject";
  public const string CITY_DECONSTRUCT_OBJECT = "City:deconstructObject";
  public const string CITY_UPGRADE_OBJECT = "City:upgradeObject";
  public const string CITY_CANCEL_BUILD = "City:cancelBuild";
  public const string CITY_TRAIN_TROOP = "City:trainTroop";
  public const string CITY_COLLECT_TROOP = "City:collectTroop";
  public const string CITY_CANCEL_TRAIN = "City:cancelTrain";
  public const string CITY_DISMISS_TROOPS = "City:dismissTroops";
  public const string CITY_HEAL_TROOPS = "City:healTroops";
  public const string CITY_CANCEL_HEALING = "City:cancelHealing";
  public const string CITY_DISMISS_HOSPITAL_TROOPS = "City:dismissHospitalTroops";
  public const string CITY_FREE_SPEEDUP = "City:freeSpeedup";
  public const string CITY_CHECK_CITYNAME_AVAILABLE = "City:checkCityNameAvailable";
  public const string CITY_GET_EMBASSY_TROOPSINFO = "City:getEmbassyTroopsInfo";
  public const string CITY_SEND_EMBASSY_TROOPSBACK = "City:sendEmbassyTroopsBack";
  public const string CITY_SEND_EMBASSY_ALLTROOPSBACK = "City:sendEmbassyAllTroopsBack";
  public const string CITY_ADD_CITY_DEFENSE_VALUE = "City:addCityDefenseValue";
  public const string CITY_OUTFIRE = "City:outfire";
  /// <summary>
  /// The constant name and its value diverge here: code that references CITY_COLLECTION_OBJECT gets
  /// the action collectResource. The next constant likewise maps to boostResourceBuilding.
  /// </summary>
  public const string CITY_COLLECTION_OBJECT = "City:collectResource";
  public const string CITY_BOOSTRES_OBJECT = "City:boostResourceBuilding";
  public const string CITY_BLOCK_UNLOCK = "City:blockUnlock";
  public const string CITY_REPLACE = "City:replace";
  public const string ITEM_LOAD_CONSUMABLE_ITEM = "Item:loadConsumableItem";
  public const string ITEM_BUY_CONSUMABLE_ITEM = "Item:buyConsumableItem";
  public const string ITEM_USE_CONSUMABLE_ITEM = "Item:useConsumableItem";
  public const string ITEM_BUYANDUSE_CONSUMABLE_ITEM = "Item:buyAndUseConsumableItem";
  public const string ITEM_LOAD_INVENTORY_ITEM = "Item:loadInventoryItem";
  public const string ITEM_BUY_CONSUMABLE_ITEMASGIFT = "Item:buyConsumableItemAsGift";
  public const string ITEM_SET_INVENTORY_ITEM = "Item:setInventoryItem";
  /// <summary>
  /// This constant and the next two hold the ConsumableGoods actions. They are separate from the
  /// ConsumableItem actions above that have similar constant names, so picking the wrong one
  /// changes the action string.
  /// </summary>
  public const string ITEM_BUY_SHOP_ITEM = "Item:buyConsumableGoods";
  public const string ITEM_BUY_AND_USE_SHOP_ITEM = "Item:buyAndUseConsumableGoods";
  public const string ITEM_BUY_ALLIANCE_GIFT = "Item:buyConsumableGoodsAsGift";
  public const string ITEM_USE_MULTI_ITEM = "Item:useMultiConsumableItem";
  /// <summary>
  /// Although the name has the ITEM_ prefix, the value carries the Blacksmith prefix, next to the
  /// BLACKSMITH_SELL_EQUIPMENT value further down.
  /// </summary>
  public const string ITEM_SELL_ITEM = "Blacksmith:sellItem";
  public const string ITEM_COMPOSE = "Item:compose";
  public const string MAP_ENTER_KINGDOMBLOCK = "Map:enterKingdomBlock";
  public const string MAP_KINGDOMTILE = "Map:kingdomTile";
  public const string MAP_LOAD_WORLDMAP = "Map:loadWorldMap";
  public const string MAP_LOAD_GVE_CAMP_INFO = "Map:loadGveCampInfo";
  public const string Map_PLACE_ALLIANCE_FORTRESS = "Map:placeAllianceFortress";
  public const string MAP_TAKE_BACK_ALLIANCE_FORTRESS = "Map:takeBackAllianceFortress";
  /// <summary>
  /// The prefix here is lower-case map, unlike the Map entries above, so a case-sensitive
  /// comparison never matches it against those values.
  /// </summary>
  public const string MAP_FIND_NEARBY_MONSTER = "map:findNearbyMonster";
  public const string PVP_START_SCOUT = "PVP:startScout";
  public const string PVP_RECALL_SCOUT = "PVP:recallScout";
  /// <summary>
  /// PVP_START_RALLY and RALLY_START_RALLY further down share the action startRally but have
  /// different prefixes, so they are two distinct strings.
  /// </summary>
  public const string PVP_START_RALLY = "PVP:startRally";
  public const string PVP_START_MARCH = "PVP:startMarch";
  public const string PVP_LOAD_MARCH = "PVP:loadMarch";
  public const string PVP_RECALL_MARCH = "PVP:recallMarch";
  public const string PVP_GET_INCOMING_MARCHLIST = "PVP:getIncomingMarchList";
  public const string PVP_GET_INCOMING_MARCHDETAIL = "PVP:getIncomingMarchDetail";
  public const string PVP_START_REINFORCE = "PVP:startReinforce";
  /// <summary>
  /// The value's action is startJoinFortress, not a reinforce action, even though the name sits
  /// among the reinforce constants.
  /// </summary>
  public const string PVP_START_REINFORCE_FORTRESS = "PVP:startJoinFortress";
  public const string PVP_GET_REINFORCE_LIST = "PVP:getReinforceList";
  /// <summary>
  /// The name starts with PVE_ but the value starts with PVP, so searching by value finds it among
  /// the PVP entries.
  /// </summary>
  public const string PVE_GET_INCOMING_MARCH_OWNER_DEFAUL_TINFO = "PVP:getIncomingMarchOwnerDefaultInfo";
  public const string PVP_SEND_INCOMING_REINFORC_EBACK = "PVP:sendIncomingReinforceBack";
  public const string PLAYER_GET_ALL_BOOKMARK = "Player:getAllBookmark";
  public const string PLAYER_DELETE_BOOKMARK = "Player:deleteBookmark";
  public const string PLAYER_MODIFY_BOOKMARK = "Player:modifyBookmark";
  public const string PLAYER_ADD_BOOKMARK = "Player:addBookmark";
  public const string PLAYER_GET_USER_INFO = "Player:getUserInfoByUsername";
  public const string PLAYER_GET_CONTACTS = "Player:fetchContacts";
  public const string PLAYER_PING = "Player:ping";
  public const string PLAYER_LOAD_USER_BASICINFO = "Player:loadUserBasicInfo";
  public const string PLAYER_SIGN_IN = "Player:signIn";
  public const string PLAYER_SET_LANGUAGE = "Player:setLanguage";
  /// <summary>
  /// Constant names are not all upper-case, for example Player_ here and Map_ above. C# identifiers
  /// are case-sensitive, so they must be referenced with this exact spelling.
  /// </summary>
  public const string Player_MONTHCARD_REWARDS = "Player:monthCardRewards";
  public const string PLAYER_LOAD_CONTACT = "Player:loadContacts";
  public const string PLAYER_SET_SETTINGS = "Player:setSetting";
  public const string PLAYER_TUTORIAL = "Player:setTutorial";
  public const string RALLY_START_RALLY = "Rally:startRally";
  public const string RALLY_CANCEL_RALLY = "Rally:cancelRally";
  public const string RALLY_GET_RALLYLIST = "Rally:getRallyList";
  public const string RALLY_GET_RALLYINFO = "Rally:getRallyInfo";
  public const string RALLY_JOIN_RALLY = "Rally:joinRally";
  public const string RALLY_CANCEL_JOINRALLY = "Rally:cancelJoinRally";
  public const string RALLY_UNLOCK_SLOT = "Rally:unlockSlot";
  public const string RALLY_START_GVE_RALLY = "Rally:startGveRally";
  public const string RALLY_GET_LIMIT = "Rally:getRallyLimit";
  public const string GIFT_GET_ALLIANCE_GIFT = "Gift:getAllianceGift";
  public const string GIFT_OPEN_ALLIANCE_GIFT = "Gift:openAllianceGift";
  public const string GIFT_OPEN_TIMER_CHEST = "Gift:openTimerChest";
  public const string ALLIANCE_CREATE_ALLAINCE = "Alliance:createAlliance";
  public const string ALLIANCE_DISBAN_ALLIANCE = "Alliance:disbandAlliance";
  public const string ALLIANCE_JOIN_ALLIANCE = "Alliance:joinAlliance";
  public const string ALLIANCE_LEAVE_ALLIANCE = "Alliance:leaveAlliance";
  public const string ALLIANCE_RECOMMEND_ALLIANCE_LIST = "Alliance:recommendAllianceList";
  public const string ALLIANCE_RECOMMEND_ONE_ALLIANCE = "Alliance:recommendOneAlliance";
  public const string ALLIANCE_SEARCH_ALLIANCE_BY_USER = "Alliance:searchAllianceByUser";
  public const string ALLIANCE_CHECK_ALLIANCE_NAME_AVAILABLE = "Alliance:checkAllianceNameAvailable";
  public const string ALLIANCE_CHECK_ALLIANCE_ACRONYM_AVAILABLE = "Alliance:checkAllianceAcronymAvailable";
  public const string ALLIANCE_SET_MEMBER_RANK = "Alliance:setMemberRank";
  public const string ALLIANCE_SETUP_ALLIANCE = "Alliance:setupAlliance";
  public const string ALLIANCE_TRANSFER_HIGH_LORD = "Alliance:transferHighlord";
  public const string ALLIANCE_APPLY_ALLIANCE = "Alliance:applyAlliance";
  public const string ALLIANCE_GET_ALLIANCE_DETAIL_INFO = "Alliance:getAllianceDetailInfo";
  public const string ALLIANCE_GET_ALLIANCE_INFO = "Alliance:getAllianceInfo";
  public const string ALLIANCE_SEARCH_USER_BY_ALLIANCE = "Alliance:searchUserByAlliance";
  public const string ALLIANCE_ACCEPT_OR_DENY_APPLY_BY_ALLIANCE = "Alliance:AcceptOrDenyApplyByAlliance";
  public const string ALLIANCE_KICK_USER_FROM_ALLIANCE = "Alliance:kickUserFromAlliance";
  public const string ALLIANCE_REVOKE_APPLY_BY_USER = "Alliance:revokeApplyByUser";
  public const string ALLIANCE_SEND_INVITE = "Alliance:allianceSendInvite";
  public const string ALLIANCE_REVOKE_INVITE_BY_ALLIANCE = "Alliance:revokeInviteByAlliance";
  public const string ALLIANCE_DENY_OR_ACCEPT_INVITE_BY_USER = "Alliance:denyOrAcceptInviteByUser";
  public const string ALLIANCE_BAN_BY_ADMIN = "Alliance:banByAdmin";
  public const string ALLIANCE_SET_DIPLOMACY_RELATIONSHIP = "Alliance:setDiplomacyRelationship";
  public const string ALLIANCE_MANAGE_DIPLOMACY_INVITE = "Alliance:manageDiplomacyInvite";
  public const string ALLIANCE_ASK_FOR_TRADE_HELP = "Alliance:askForTradeHelp";
  public const string ALLIANCE_OFFER_TRADE_HELP = "Alliance:offerTradeHelp";
  public const string ALLIANCE_CANCEL_TRADE_HELP = "Alliance:cancelTradeHelp";
  public const string ALLIANCE_UPGRADE_LEVEL = "Alliance:upgradeLevel";
  public const string ALLIANCE_ASK_FOR_HELP = "Alliance:askForHelp";
  public const string ALLIANCE_HELP_RESPONSE_ALL = "Alliance:helpMembers";
  public const string ALLIANCE_RECOMMEND_TAG = "Alliance:recommendTag";
  public const string ALLIANCE_EMPOWER_TEMP_HIGH_LORD = "Alliance:empowerTempHighlord";
  public const string ALLIANCE_REVOKE_TEMP_HIGH_LORD = "Alliance:revokeTempHighlord";
  public const string ALLIANCE_GET_ALLIANCE_MEMBER_INFO = "Alliance:getAllianceMemberInfo";
  public const string ALLIANCE_LOAD_WAR_LIST = "Alliance:loadWarList";
  public const string ALLIANCE_LOAD_WAR_DETAIL_DATA = "Alliance:loadWarDetail";
  public const string ALLIANCE_LOAD_WAR_LOG = "Alliance:loadWarLog";
  public const string ALLIANCE_APPLY_COMMENT = "Alliance:applyComment";
  public const string ALLIANCE_INVITE_TELEPORT = "Alliance:inviteTeleport";
  public const string ALLIANCE_LOAD_COMMENTS = "Alliance:loadComments";
  public const string ALLIANCE_ADD_COMMENT = "Alliance:addComment";
  public const string ALLIANCE_EDIT_ALLIANCE_NAME = "Alliance:editAllianceName";
  public const string ALLIANCE_EDIT_ALLIANCE_TAG = "Alliance:editAllianceAcronym";
  public const string ALLIANCE_SET_JOIN_LIMIT = "Alliance:setAllianceJoinLimit";
  public const string ALLIANCE_SET_ROSTER_NAME = "Alliance:setRosterName";
  public const string ALLIANCE_APPLY_FOR_HIGHLORD = "Alliance:applyForHighlord";
  public const string ALLIANCE_SETUP_ALLIANCE_INFO = "Alliance:setupAllianceInfo";
  public const string ALLIANCE_SEND_FORTRESS_TROOPS_BACK = "Alliance:sendFortressTroopsBack";
  /// <summary>
  /// Under the ALLIANCE_ name, the value uses a lower-case rally prefix, which differs from the
  /// Rally prefix of the RALLY_ constants.
  /// </summary>
  public const string ALLIANCE_WAR_REPATRIATE = "rally:repatriate";
  public const string ALLIANCE_STORE_ADD_ITEM_TO_SHOP = "AllianceStore:addItemToStore";
  public const string ALLIANCE_STORE_GET_STORE_ITEMS = "AllianceStore:getAllianceStoreItems";
  public const string ALLIANCE_STORE_BUY_STORE_ITEM = "AllianceStore:buyAllianceStoreItem";
  public const string BLACKSMITH_SELL_EQUIPMENT = "Blacksmith:sellEquipment";
  public const string BLACKSMITH_ENHANCE = "Blacksmith:enhance";
  public const string BLACKSMITH_FORGE = "Blacksmith:forge";
  public const string BLACKSMITH_COMBIN_SCROLL = "Blacksmith:combineScroll";
  public const string BLACKSMITH_DISASSEMBLE = "Blacksmith:disassemble";
  public const string BLACKSMITH_COLLECT = "Blacksmith:collect";
  public const string HERO_EQUIP = "Hero:equip";
  public const string HERO_UNEQUIP = "Hero:unequip";
  public const string HERO_REPLACE = "Hero:replaceEquipment";
  /// <summary>
  /// The action text is notifyLastLevel rather than a level-up word. DRAGON_CLAIM_LEVELUP below
  /// uses a similarly named action under the dragon prefix.
  /// </summary>
  public const string HERO_LEVELUP = "Hero:notifyLastLevel";
  public const string HERO_PLAY_SKILL = "Hero:playSkill";
  /// <summary>
  /// The discard name maps to the removeInventoryItem action.
  /// </summary>
  public const string ITEM_DISCARD = "Item:removeInventoryItem";
  public const string MAIL_GET_LIST = "Mail:getList";
  public const string MAIL_DELETE_MAIL = "Mail:deleteMail";
  public const string MAIL_SEND_MAIL = "Mail:sendMail";
  public const string MAIL_SEND_ALLIANCE_MAIL = "Mail:sendAllianceMail";
  public const string MAIL_VALIDATE_RECIPENT = "Mail:validateRecipient";
  public const string MAIL_GAIN_ATTACHMENT = "Mail:gainAttachment";
  public const string MAIL_TAG_READ = "Mail:tagRead";
  public const string MIAL_TAG_FAVORITE = "Mail:tagFavorite";
  public const string MAIL_GET_UNREAD_COUNT = "Mail:getUnReadCount";
  public const string MAIL_GET_SHARED_MAIL = "Mail:getSharedMail";
  public const string QUEST_CLAIM_EMPIRE = "Quest:collectEmpireQuestReward";
  public const string QUEST_CLAIM_TIMED = "Quest:collectTimerQuestReward";
  public const string QUEST_CLAIM_SPECIAL = "Quest:collectSpecialQuestReward";
  public const string QUEST_OPEN_DAILY_CHEST = "Quest:openDailyChest";
  public const string QUEST_FINISH_EMPIRE_QUEST = "Quest:finishEmpireQuest";
  public const string QUEST_START_TIMER_QUEST = "Quest:startTimerQuest";
  public const string QUEST_LOAD_ALLIANCE_QUESTS = "Quest:loadAllianceQuest";
  public const string QUEST_LOAD_DAILY_QUESTS = "Quest:loadDailyQuest";
  public const string QUEST_CLAIM_GROUP_QUEST = "Quest:collectGroupQuestReward";
  public const string QUEST_REFRESH_DAILY_QUEST = "Quest:refreshDailyQuest";
  public const string CHAT_CREATE_ROOM = "Chat:createRoom";
  public const string CHAT_JOIN_ROOM = "Chat:joinRoom";
  public const string CHAT_LEAVE_ROOM = "Chat:leaveRoom";
  public const string CHAT_DELETE_ROOM = "Chat:deleteRoom";
  public const string CHAT_SETUP_ROOM = "Chat:setupRoom";
  public const string CHAT_GET_RECOM_ROOM = "Chat:getRecomChatRooms";
  public const string CHAT_SEARCH_ROOM = "Chat:searchRoom";
  public const string CHAT_INIT_ROOM = "Chat:getInitChatRooms";
  public const string CHAT_CHECK_ROOM_NAME = "Chat:checkRoomName";
  public const string CHAT_SILENCE_USER = "Chat:silenceUser";
  public const string CHAT_KICK_USER = "Chat:kickUser";
  public const string CHAT_BAN_USER = "Chat:banUser";
  public const string CHAT_PROMOTE = "Chat:promote";
  public const string CHAT_CANCEL_CMD = "Chat:unUserChat";
  public const string CHAT_APPLY_APPLICANT = "Chat:acceptOrDenyApply";
  /// <summary>
  /// Holds the same value as CHAT_APPLY_APPLICANT, Chat:acceptOrDenyApply. The two cannot both be
  /// case labels in one switch, and a dictionary keyed by value holds a single entry for them, so
  /// the value alone does not tell them apart.
  /// </summary>
  public const string CHAT_IGNORE_APPLICANT = "Chat:acceptOrDenyApply";
  /// <summary>
  /// The lower-case player prefix here differs from the Player prefix used elsewhere. The same
  /// holds for UPDATE_SIGNATURE, SAVE_NOTIFIFACTION_SETTING and the account binding values below.
  /// </summary>
  public const string PLAYER_PROFILE_LOAD = "player:loadUserProfile";
  public const string PLAYER_BENEFIT_LOAD = "player:loadUserBenefits";
  public const string RESEARCH_START = "Research:startResearch";
  public const string RESEARCH_CANCEL = "Research:cancelResearch";
  /// <summary>
  /// The CONTACT_ constants all use the Player prefix. None of them has a Contact prefix in its
  /// value.
  /// </summary>
  public const string CONTACT_ADD_OR_REMOVE_CONTACTS = "Player:addOrRemoveContacts";
  public const string CONTACT_ACCEPT_OR_DENY_CONTACTS_INVITE = "Player:acceptOrDenyContactsInvite";
  public const string CONTACT_BLOCK_OR_UNBLOCK_CONTACTS = "Player:blockOrUnblockContacts";
  public const string CONTACT_SEARCH_USER = "Player:searchUser";
  public const string CONTACT_GET_FRIENDS_ONLINE_STATUES = "Player:getFriendsOnlineStatus";
  /// <summary>
  /// The action text bye reappears without a prefix as the value of PUSH_ONLINE_STATE_BYE.
  /// </summary>
  public const string CONTACT_LOGOFF = "Player:bye";
  public const string UPDATE_SIGNATURE = "player:updateSignature";
  public const string LEGEND_UPGRADE_SKILL = "Legend:upgradeSkill";
  public const string LEGEND_DISBAND = "Legend:disband";
  public const string LEGEND_LIST = "Legend:loadLegends";
  public const string LEGEND_ADD_SKILL_POINT = "Legend:assignSkillPoint";
  public const string LEGEND_RECRUIT = "Legend:recruit";
  public const string LEGEND_DEFEND_ALTAR = "Legend:defendAltar";
  public const string LEGEND_DEVOUR = "Legend:devour";
  public const string LEGEND_UNLOCK_SLOT = "Legend:unlockTavernSlot";
  /// <summary>
  /// TALENT_ACTIVE_SKILL uses the Hero prefix, so it is grouped by value with the Hero entries, not
  /// by name.
  /// </summary>
  public const string TALENT_ACTIVE_SKILL = "Hero:activeSkill";
  /// <summary>
  /// The whole value is lower-case, npcstore, for all three store constants.
  /// </summary>
  public const string NPC_STORE_LOAD = "npcstore:loadGoods";
  public const string NPC_STORE_REFRESH = "npcstore:refreshGoods";
  public const string NPC_STORE_BUY = "npcstore:buyGoods";
  public const string LEADER_BORAD_USER_INFO = "Player:loadUserLeaderboard";
  public const string LEADER_BORAD_ALLIANCE_INFO = "Alliance:loadAllianceLeaderboard";
  public const string ALLIANCE_TECH_DONATE = "AllianceTech:donate";
  public const string ALLIANCE_TECH_RESEARCH = "AllianceTech:research";
  public const string ALLIANCE_TECH_MARK = "AllianceTech:mark";
  public const string ALLIANCE_TECH_GET_INFO = "AllianceTech:getResearches";
  public const string ALLIANCE_TECH_CLEAR_CD = "AllianceTech:clearCdTime";
  /// <summary>
  /// Unlike the AllianceTech values around it, this one uses the Alliance prefix and a generic
  /// getRank action.
  /// </summary>
  public const string ALLIANCE_TECH_DONATE_RANK = "Alliance:getRank";
  public const string ALLIANCE_CHANGE_FORTRESS_NAME = "Alliance:changeFortressName";
  public const string ALLIANCE_GET_FORTRESS_CAPACITY = "Alliance:getFortressCapacity";
  public const string LOAD_ALLIANCE_DYNAMIC = "Alliance:loadAllianceDynamic";
  public const string UPDATE_ANNOUNCEMENT = "Alliance:updateAnnouncement";
  public const string SAVE_NOTIFIFACTION_SETTING = "player:setNotificationConfig";
  /// <summary>
  /// Differs from CITY_COLLECT_TROOP only in the case of the prefix, city against City. Under
  /// ordinal comparison these are two separate identifiers.
  /// </summary>
  public const string COLLECT_DRAGON = "city:collectTroop";
  public const string DRAGON_RENAME = "dragon:rename";
  public const string DRAGON_UPGRADE_SKILL = "dragon:upgradeSkill";
  /// <summary>
  /// DRAGON_UPGRADE_SKILLCOLUMN and DRAGON_UPDATE_SKILL_COLUMN both hold dragon:updateSkillColumn.
  /// They behave as one value, with the same switch and dictionary limits as the shared chat value
  /// above.
  /// </summary>
  public const string DRAGON_UPGRADE_SKILLCOLUMN = "dragon:updateSkillColumn";
  public const string DRAGON_RESET_SKILL = "dragon:resetSkill";
  public const string DRAGON_CLAIM_LEVELUP = "dragon:updateNotifyLastLevel";
  public const string DRAGON_UPDATE_SKILL_COLUMN = "dragon:updateSkillColumn";
  public const string WISHING_LOAD_DATA = "Wishing:loadData";
  public const string WISHING_WISH = "Wishing:wish";
  /// <summary>
  /// Holds a City prefix, not a speed-up prefix, and sits apart from the other City entries at the
  /// top.
  /// </summary>
  public const string SPEED_UP_BY_GOLD = "City:speedUpByGold";
  /// <summary>
  /// The activity prefix is lower-case, and the knight attack entry that follows uses the alliance
  /// prefix, also lower-case.
  /// </summary>
  public const string ACTIVITY_LOAD_DATA = "activity:getIntegralActivityState";
  public const string ACTIVITY_LOAD_STEP_RANK = "activity:getStepRank";
  public const string ACTIVITY_LOAD_TOTAL_RANK = "activity:getTotalRank";
  public const string ACTIVITY_START_KNIGHT_ATTACK = "alliance:startKnightAttack";
  public const string BIND_ACCOUNT_SUCCESS = "player:bindAccount";
  public const string UN_BIND_ACCOUNT = "player:unbindAccount";
  /// <summary>
  /// From here on, the values have no colon prefix. Most are snake_case words, some are camelCase,
  /// such as delFortress, startMarch, marchDisappear, newCity, cityState and marchCollision, and
  /// some are single words, such as recall, march, teleport, mail and bye.
  /// </summary>
  public const string PUSH_JOB_COMPLETE = "job_complete";
  public const string PUSH_ALLIANCE_GIFT = "alliance_gift";
  public const string PUSH_ALLIANCE_LEAVE = "leave_alliance";
  public const string PUSH_ALLIANCE_DISBAND = "alliance_disband";
  public const string PUSH_ALLIANCE_MODIFY = "alliance_modify";
  public const string PUSH_ALLIANCE_JOIN = "join_alliance";
  public const string PUSH_ALLIANCE_TRANSFER_HIGHLORD = "transfer_highlord";
  public const string PUSH_ALLIANCE_APPLY = "apply_alliance";
  public const string PUSH_ALLIANCE_ACCEPT_APPLY = "accept_apply_alliance";
  public const string PUSH_ALLIANCE_DENY_APPLY = "deny_apply_alliance";
  public const string PUSH_ALLIANCE_REVOKE_APPLY_ALLIANCE = "revoke_apply_alliance";
  public const string PUSH_ALLIANCE_INVITE = "alliance_invite";
  public const string PUSH_ALLIANCE_ACCEPT_ALLIANCE_INVITE = "accept_alliance_invite";
  public const string PUSH_ALLIANCE_DENY_ALLIANCE_INVITE = "deny_alliance_invite";
  public const string PUSH_ALLIANCE_REVOKE_INVITE = "alliance_revoke_invite";
  public const string PUSH_ALLIANCE_SET_RANK = "alliance_set_rank";
  public const string PUSH_ALLIANCE_BE_ENEMY = "be_alliance_enemy";
  public const string PUSH_ALLIANCE_NEUTRALIZE = "neutralize_alliance";
  public const string PUSH_ALLIANCE_FRIEND_INVITE = "alliance_friend_invite";
  public const string PUSH_ALLIANCE_ADD_ENEMY = "add_alliance_enemy";
  public const string PUSH_ALLIANCE_REVOKE_FRIEND_INVITE = "revoke_friend_invite";
  public const string PUSH_ALLIANCE_ACCEPT_FRIEND_INVITE = "accept_friend_invite";
  public const string PUSH_ALLIANCE_DENY_FRIEND_INVITE = "deny_friend_invite";
  public const string PUSH_ALLIANCE_TRADE_HELP_REQUEST = "alliance_trade_help_request";
  public const string PUSH_ALLIANCE_TRADE_HELP_CANCEL = "alliance_trade_help_cancel";
  public const string PUSH_ALLIANCE_LEVEL_UPGRADE = "alliance_level_upgrade";
  public const string PUSH_ALLIANCE_HELP_REQUEST = "alliance_help_request";
  public const string PUSH_ALLIANCE_HELP_RESPONSE = "alliance_help_response";
  public const string PUSH_ALLIANCE_HELP_COMPLETE = "alliance_help_complete";
  public const string PUSH_ALLIANCE_EMPOWER_TEMP_HIGHLORD = "empower_temp_highlord";
  public const string PUSH_ALLIANCE_REVOKE_TEMP_HIGHLORD = "revoke_temp_highlord";
  public const string PUSH_ALLIANCE_TEMP_HIGHT_LORD_TIMEUP = "temp_highlord_timeup";
  public const string PUSH_ALLIANCE_LEAVE_IN_MAP = "leave_alliance_in_map";
  public const string PUSH_ALLIANCE_JOINED_IN_MAP = "join_alliance_in_map";
  public const string PUSH_ALLIANCE_DELETE_DIPLOMACY = "del_alliance_diplomacy";
  public const string PUSH_CHAT_MESSAGE = "chat_message";
  public const string PUSH_CHAT_CHANNEL_MENAGER = "chat_channel_cmd";
  public const string PUSH_DEL_FORTRESS = "delFortress";
  /// <summary>
  /// The value startMarch matches the action part of PVP_START_MARCH without its prefix, so only
  /// the full string tells the two apart.
  /// </summary>
  public const string PUSH_OTHERS_MARCH = "startMarch";
  public const string PUSH_RECALL_MARCH = "recall";
  public const string PUSH_DELETE_MARCH = "marchDisappear";
  /// <summary>
  /// PUSH_RALL_CANCEL and PUSH_CANCLE_RALLY both hold cancel_rally, so they are interchangeable by
  /// value and cannot both be case labels in one switch.
  /// </summary>
  public const string PUSH_RALL_CANCEL = "cancel_rally";
  public const string PUSH_MARCH = "march";
  public const string PUSH_TELEPORT = "teleport";
  public const string PUSH_NEW_CITY = "newCity";
  public const string PUSH_CITY_STATE = "cityState";
  public const string PUSH_MAIL = "mail";
  public const string PUSH_MAIL_CHAT = "mail_chat";
  public const string PUSH_MARCH_COLLITION = "marchCollision";
  /// <summary>
  /// The value start_rally is snake_case, unlike the PVP and Rally startRally values, so a match
  /// must use this exact spelling.
  /// </summary>
  public const string PUSH_START_RALLY = "start_rally";
  public const string PUSH_START_RALLY_ATTACK = "start_rally_attack";
  public const string PUSH_CANCLE_RALLY = "cancel_rally";
  public const string PUSH_CANCLE_RALLY_ATTACK = "cancel_rally_attack";
  public const string PUSH_JOIN_RALLY = "join_rally";
  public const string PUSH_UNLOCK_RALLY_SLOT = "unlock_slot";
  public const string PUSH_BE_RALLY = "be_rally";
  public const string PUSH_BE_RALLY_ATTACK = "be_rally_attack";
  public const string PUSH_END_RALLY = "end_rally";
  /// <summary>
  /// online and bye form a pair of single-word values. They have no prefix, unlike the Player
  /// values with similar meaning above.
  /// </summary>
  public const string PUSH_ONLINE_STATE_ONLINE = "online";
  public const string PUSH_ONLINE_STATE_BYE = "bye";
  public const string PUSH_PAYMENT_SUCCESS = "payment_success";
  public const string PUSH_SYSTEM_ANNOUCEMENT = "announcement";
  public const string PUSH_KNIGHT_START = "knight_start";
  public const string PUSH_KNIGHT_MARCH_START = "knight_start_march";
  public const string PUSH_KNIGHT_FINISH = "knight_finish";
  /// <summary>
  /// megaphone is the last push value. Like the other push values, it is a bare word with no
  /// prefix.
  /// </summary>
  public const string PUSH_SYSTEM_MEGAHONE = "megaphone";
}
