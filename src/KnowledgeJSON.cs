/*
 * Pairs a topic name with a level; the explicit cast reads "topic_name" and "level" from JSON,
 * defaulting to string.Empty and 0, and Array converts each element in order.
 */
using UnityEngine;
using System.Collections.Generic;

public class KnowledgeJSON
{

	public string _topic;
	public int _level;

	public KnowledgeJSON(string topic, int level)
	{
		this._topic = topic;
		this._level = level;
	}

	public static KnowledgeJSON[] Array(JSON[] array) {


		List<KnowledgeJSON> _lista = new List<KnowledgeJSON> ();

		for(int i=0; i<array.Length; i++)
			_lista.Add((KnowledgeJSON) array[i]);

		return _lista.ToArray ();
	}


	public static explicit operator KnowledgeJSON(JSON value) {

		KnowledgeJSON knowledge = new KnowledgeJSON( 
			value.ToString("topic_name",string.Empty),
			value.ToInt("level",0));

		return(knowledge);
	}
}
