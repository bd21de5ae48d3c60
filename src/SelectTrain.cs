/*
 * Plain data components: a selectable train pairs an index with a TrainBody, and the manager keeps
 * a list of them.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectTrain : MonoBehaviour
{
	public int Index;
	public TrainBody Body;
}

public class SelectTrainMgr : MonoBehaviour
{
	public List<SelectTrain> TrainList = new List<SelectTrain>();
}
