/*
 * Holds compile-time string constants: the app package name and five achievement id strings, from
 * steel through diamond.
 */
using UnityEngine;

public static class MyConstantsClass
{
	public const string package_name = "com.SolriMex.SeaBattleChalk";
	
	public const string achievement_steel = "YOUR_ACHIEVEMENT_STEEL_ID";
	public const string achievement_bronze = "YOUR_ACHIEVEMENT_BRONZE_ID";
	public const string achievement_silver = "YOUR_ACHIEVEMENT_SILVER_ID";
	public const string achievement_gold = "YOUR_ACHIEVEMENT_GOLD_ID";
	public const string achievement_diamond = "YOUR_ACHIEVEMENT_DIAMOND_ID";
}
