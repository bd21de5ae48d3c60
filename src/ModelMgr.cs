/*
 * Holds a public list of model name strings; its update methods do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelMgr : ClassBase {
	public List<string> ModelList = new List<string>();
	void Start () {
	}
	
	void Update () {
	}
}
