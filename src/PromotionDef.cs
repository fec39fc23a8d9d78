/*
 * Builds a promotion from JSON, reading offer_value into amount and offer_type into duration, and
 * turning condition_type into a ConditionType.
 */
using System;
using UnityEngine;

public class PromotionDef {
	
	private const string JSON_FIELD_ID = "id";
	private const string JSON_FIELD_CAMPAIGN = "campaign";
	private const string JSON_FIELD_CONDITION_TYPE = "condition_type";
	private const string JSON_FIELD_CONDITION_VALUE = "condition_value";
	private const string JSON_FIELD_OFFER_TYPE = "offer_type";
	private const string JSON_FIELD_OFFER_VALUE = "offer_value";


	public enum ConditionType {
		referral,
		rate,
	}
	
	public string id;
	public string campaign;
	public int amount;
	public string duration;
	public ConditionType conditionType;
	public int conditionValue;

	public PromotionDef(JSON json) {
		id = json.ToString(JSON_FIELD_ID, string.Empty);
		campaign = json.ToString(JSON_FIELD_CAMPAIGN, string.Empty);
		amount = json.ToInt(JSON_FIELD_OFFER_VALUE, 0);
		duration = json.ToString(JSON_FIELD_OFFER_TYPE, string.Empty);

		string conditionTypeString = json.ToString(JSON_FIELD_CONDITION_TYPE, string.Empty);
		try {
			// The parse is case-sensitive, so "Rate", an unknown name or a missing field lands in
			// the catch, which sets referral and logs a warning; a numeric string such as "1"
			// parses to rate.
			conditionType = (PromotionDef.ConditionType)Enum.Parse(typeof(PromotionDef.ConditionType), conditionTypeString);
		} catch(Exception) {
			conditionType = ConditionType.referral;
			DebugSystem.LogWarning(string.Format("Condition Type parse error for promotion {0}", id));
		}

		conditionValue = json.ToInt(JSON_FIELD_CONDITION_VALUE, 0);
	}
}
