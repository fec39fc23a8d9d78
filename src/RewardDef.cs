/*
 * Reads a reward's id, promotion id and expiration time from JSON and exposes them read-only.
 */
using System;
using UnityEngine;

public class RewardDef {
	
	private const string JSON_FIELD_ID = "id";
	private const string JSON_FIELD_PROMOTION_ID = "promotion_id";
	private const string JSON_FIELD_EXPIRATION_AT = "expiration_at";

	private string m_id;
	private string m_promotionId;
	private DateTime m_expirationAt;
	
	public RewardDef(JSON json) {
		m_id = json.ToString(JSON_FIELD_ID, string.Empty);
		m_promotionId = json.ToString(JSON_FIELD_PROMOTION_ID, string.Empty);
		// DateTime.Parse uses the current culture and throws FormatException when expiration_at is
		// missing, because the default is an empty string.
		m_expirationAt = DateTime.Parse(json.ToString(JSON_FIELD_EXPIRATION_AT, string.Empty));
	}

	public string Id {
		get { return m_id; }
	}

	public string PromotionId {
		get { return m_promotionId; }
	}

	public DateTime ExpirationAt {
		get { return m_expirationAt; }
	}
}
