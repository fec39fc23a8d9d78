/*
 * Stores a child's profile and a per-topic knowledge level map, built either by ParseJsonChild
 * from JSON or by getAnonymousChild as a placeholder. SetCategoryLevel, levelUp and levelDown keep
 * existing entries between 1 and 6. RegisterNewTopic, and levelDown on an unknown topic, write a
 * value without that clamp.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class Child {

	private int m_id;
	private string m_name;
	private Child.GenderApi m_gender = Child.GenderApi.male;
	private int m_age;
	private int m_level;
	private Dictionary<string, int> m_knowledge;
	private List<string> m_recommendations;

	/// <summary>
	/// The name starts as "Your Child" and the gender as male through the field initializer.
	/// </summary>
	public Child() {
		m_knowledge = new Dictionary<string, int>();
		name = "Your Child";
		m_recommendations = new List<string>();
	}

	public enum GenderApi { unknown, male, female }

	public int id {
		get { return m_id; }
		set { m_id = value; }
	}

	public string name {
		get { return m_name; }
		set {m_name = value;}
	}
	public Child.GenderApi gender {
		get { return m_gender; }
		set { m_gender = value; }
	}

	public int age {
		get { return m_age; }
		set { m_age = value; }
	}

	public int level {
		get { return m_level; }
		set { m_level = value; }
	}

	public List<string> recommendations {
		get { return m_recommendations; }
	}

	public static Child getAnonymousChild() {
		Child anonymousChild = new Child();
		Child.GenderApi anonymousChildGender;
		// Gender is picked at random, about half male and half female; the age is fixed at 100.
		if(UnityEngine.Random.value >= 0.5f) {
			anonymousChildGender = Child.GenderApi.male;
		} else {
			anonymousChildGender = Child.GenderApi.female;
		}
		anonymousChild.age = 100;
		anonymousChild.gender = anonymousChildGender;
		anonymousChild.name = "Your Child";
		anonymousChild.level = 1;
		return anonymousChild;
	}

	/// <summary>
	/// Clamps to 1..6 before storing, so 0 becomes 1 and 9 becomes 6; an existing topic is
	/// overwritten.
	/// </summary>
	public void SetCategoryLevel(string topic, int level) {
		if(level < 1) level = 1;
		if(level > 6) level = 6;

		if(this.m_knowledge.ContainsKey(topic)) {
			this.m_knowledge[topic] = level;
		} else {
			this.m_knowledge.Add(topic, level);
		}
	}

	/// <summary>
	/// Returns false and leaves the stored level untouched if the topic already exists; the given
	/// level is not clamped.
	/// </summary>
	public bool RegisterNewTopic(string topic, int level = 1) {
		if(this.m_knowledge.ContainsKey(topic)) return false;
		this.m_knowledge.Add(topic, level);
		return true;
	}

	/// <summary>
	/// -1 marks a topic that has never been stored.
	/// </summary>
	public int GetLevelForTopic(string topic) {
		if(this.m_knowledge.ContainsKey(topic)) {
			return this.m_knowledge[topic];
		} else {
			return -1;
		}
	}

	/// <summary>
	/// Returns the live dictionary, so changes made by callers alter this child.
	/// </summary>
	public Dictionary<string, int> getTopics() {
		return this.m_knowledge;
	}

	/// <summary>
	/// Throws KeyNotFoundException for an unknown topic, unlike GetLevelForTopic.
	/// </summary>
	public int getValue(string key) {
		return this.m_knowledge[key];
	}

	/// <summary>
	/// A stored 6 stays 6 after the increment; an unknown topic starts at 1.
	/// </summary>
	public void levelUp(string topic) {
		if(this.m_knowledge.ContainsKey(topic)) {
			this.m_knowledge[topic]++;
			if(this.m_knowledge[topic] > 6) {
				this.m_knowledge[topic] = 6;
			}
		} else {
			this.m_knowledge.Add(topic, 1);
		}
	}

	public void levelDown(string topic) {
		if(this.m_knowledge.ContainsKey(topic)) {
			this.m_knowledge[topic]--;
			if(this.m_knowledge[topic] < 1) {
				this.m_knowledge[topic] = 1;
			}
		} else {
			// An unknown topic is added at 0, below the floor of 1 applied to existing topics.
			this.m_knowledge.Add(topic, 0);
		}
	}

	public static Child ParseJsonChild(JSON child) {
		Child parsedChild = new Child();
		parsedChild.id = child.ToInt("id", 0);
		// Enum.Parse is case-sensitive here and throws for an empty or unmatched value, so "Male"
		// or a missing gender field aborts parsing.
		parsedChild.gender = (Child.GenderApi)Enum.Parse(typeof(Child.GenderApi), child.ToString("gender",string.Empty));
		parsedChild.name = child.ToString("name",string.Empty);
		parsedChild.age = child.ToInt("age",0);
		parsedChild.level = child.ToInt("level",0);

		// Each knowledge entry goes through SetCategoryLevel, so levels from JSON outside 1..6 are
		// clamped.
		KnowledgeJSON[] knowledges = KnowledgeJSON.Array(child.ToArray<JSON>("knowledge"));
		for (int i=0; i<knowledges.Length; i++) {
			parsedChild.SetCategoryLevel(knowledges[i]._topic, knowledges[i]._level);
		}
		parsedChild.m_recommendations = new List<string>(child.ToArray<string>("activity_recommendations"));

		return parsedChild;
	}
}
