/*
 * Feeds JSON payloads through DBManager.ReciveDatas the way the server sends them: a "set" or
 * "del" object together with a time. It then reads the tables back and records the events they
 * raise. Each test takes a new manager from NewDB, so rows and listeners never carry over between
 * tests. The last test decodes AllianceData directly and asks AllianceUtilities about member
 * titles.
 */
using System.Collections.Generic;
using DB;
using Xunit;

// DB tables: the server's "set" and "del" payloads through DBManager.
[Collection("PlayerLoop")]
public class DBTests
{
	static DBManager NewDB()
	{
		DBManager db = new DBManager();
		db.Init();
		return db;
	}

	static object Json(string json)
	{
		// Single quotes become double quotes so payloads can sit in C# strings without escapes.
		// Any single quote inside a value turns into a double quote too.
		return Utils.Json2Object(json.Replace('\'', '"'), true);
	}

	[Fact]
	public void SetThenDelLeavesTheRowsAndRaisesTheEvents()
	{
		DBManager db = NewDB();
		List<string> events = new List<string>();
		db.DB_User.onDataCreate += uid => events.Add("user created " + uid);
		db.DB_User.onDataRemoved += uid => events.Add("user removed " + uid);
		db.DB_City.onDataChanged += id => events.Add("city changed " + id);
		db.DB_City.onCityTroopChanged += id => events.Add("troops " + id);
		db.DB_City.onDataRemoved += () => events.Add("city removed");

		// The keys differ from the next test's (user_city and city, user and user_info), yet each
		// reaches the same table.
		db.ReciveDatas(Json("{'set':{'user_info':{'uid':7,'name':'Ann','portrait':2,'gold':120,'setting':{'1':1}}," +
			"'user_city':[{'city_id':3,'uid':7,'location':{'k':1,'x':10,'y':20},'resources':{'food':500,'silver':9}," +
			"'troops':{'infantry_t1':40,'ranged_t1':2},'buildings':{'level_stronghold':4}}]}}"), 100);

		UserData user = db.DB_User.Get(7);
		CityData city = db.DB_City.GetByUid(7);
		Assert.Equal("Ann", user.userName);
		Assert.Equal(120, user.currency.gold);
		Assert.True(user.IsSettingOn(1));
		Assert.Equal("Texture/Hero/Portrait_Icon/player_portrait_icon_2", user.PortraitIconPath);
		Assert.Same(city, db.DB_City.Get(3));
		Assert.Equal(new Coordinate(1, 10, 20), city.cityLocation);
		Assert.Equal(500, city.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD));
		// 40 infantry plus 2 ranged make the 42.
		Assert.Equal(42, city.cityTroops.totalTroopsCount);
		Assert.Equal(4, city.buildings.level_stronghold);

		db.ReciveDatas(Json("{'del':{'city':[{'city_id':3}]}}"), 101);
		db.ReciveDatas(Json("{'del':{'user':[{'uid':7}]}}"), 101);

		Assert.Null(db.DB_User.Get(7));
		Assert.Null(db.DB_City.Get(3));
		// The city raises a change when it is set and again just before it is removed. The user's
		// removal comes last because its payload is sent second.
		Assert.Equal(new[] { "user created 7", "city changed 3", "troops 3", "city changed 3", "city removed", "user removed 7" }, events);
	}

	[Fact]
	public void RowsKeepTheirOwnRules()
	{
		DBManager db = NewDB();
		db.ReciveDatas(Json("{'set':{'user_info':{'uid':7,'power':50},'city':{'city_id':3,'uid':7,'location':{'k':1,'x':10,'y':20}}}}"), 200);

		// An older payload is ignored; a removal in the same payload as a set wins.
		db.ReciveDatas(Json("{'set':{'user_info':{'uid':7,'power':10}}}"), 150);
		// 150 is earlier than the 200 the row was last set at, so power stays 50.
		Assert.Equal(50, db.DB_User.Get(7).power);
		db.ReciveDatas(Json("{'set':{'user_info':{'uid':8,'power':1}},'del':{'user_info':[{'uid':8}]}}"), 210);
		Assert.Null(db.DB_User.Get(8));

		// A city that moves keeps where it was until the move is shown.
		CityData city = db.DB_City.Get(3);
		Assert.False(city.isLocationChanged);
		db.ReciveDatas(Json("{'set':{'city':[{'city_id':3,'location':{'k':1,'x':30,'y':40}}]}}"), 220);
		Assert.True(city.isLocationChanged);
		Assert.Equal(new Coordinate(1, 10, 20), city.lastCityLocation);
		Assert.Equal(new Coordinate(1, 30, 40), city.cityLocation);

		// User and alliance benefits add up; leaving the alliance keeps the player's own.
		db.ReciveDatas(Json("{'set':{'user_benefit':{'prop_march_speed_percent':{'research':0.25,'hero':0.5}}," +
			"'alliance_benefit':{'prop_march_speed_percent':1}}}"), 230);
		BenefitInfo benefit = db.DB_Local_Benefit.Get("prop_march_speed_percent");
		// Research 0.25 plus hero 0.5 plus alliance 1 gives 1.75. Clearing the alliance takes off
		// its 1, leaving 0.75.
		Assert.Equal(1.75, benefit.total, 5);
		db.ClearAllianceData();
		Assert.Equal(0.75, benefit.total, 5);
		Assert.Equal(0.25f, benefit.research.value);
	}

	[Fact]
	public void AllianceLeaderIsTitleSixAndTheActingLeaderFive()
	{
		AllianceData alliance = new AllianceData();
		// Members are added one at a time through members.Update, each with the same time 100 as
		// the decode.
		alliance.Decode(Json("{'alliance_id':9,'creator_uid':7}"), 100);
		foreach (string member in new[] { "{'uid':7,'title':6}", "{'uid':8,'title':5}", "{'uid':5,'title':4}" })
			alliance.members.Update(Json(member), 100);

		Assert.Equal(7, alliance.GetHighLord().uid);
		Assert.Equal(8, alliance.GetTempHighLord().uid);
		// Each side is given as uid and title. A transfer is allowed only from title 6 down to
		// title 5, not upward, and title 4 cannot kick title 6.
		Assert.True(AllianceUtilities.CanTransfer(7, 6, 8, 5));
		Assert.False(AllianceUtilities.CanTransfer(8, 5, 7, 6));
		Assert.False(AllianceUtilities.CanKick(5, 4, 7, 6));
		Assert.Equal("Texture/LeaderboardIcons/member_crown_r5", AllianceUtilities.GetCrownIconPath(alliance.GetHighLord().title));
	}
}
