/*
 * Spawns obstacles in a vertical chain, picking a random prefab from the level's list that differs
 * from the previous pick. Each spawn is recorded in spawnQueue as level * 1000 + index, and the
 * queue is trimmed to the newest createTrapCount entries, so a continued run can rebuild the same
 * levels. The spawn count also decides where the best-score line and friend score slots go, at
 * each obstacle's score_check child.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpawnScript : MonoBehaviour {

	public GameObject SpawnObstacle;
	public GameObject Best_Line_Pre;
	public GameObject FB_Slot_Pre;

	public int createTrapCount = 3;

	public int maxLevel = 4;

	private GameObject preObject;

	private int m_iSpawnCount = 0;
	private int m_iPreRand = -1;

	public ObstacleListScript[] p_ObstacleListScript;

	private Queue<int> spawnQueue = new Queue<int>();

	public void Spawn(int iLevel) {
		// Levels above maxLevel reuse the top level's list.
		if(iLevel > maxLevel)
			iLevel = maxLevel;

		AddRandomObstacle(iLevel);
	}

	public void InitializeSpawn() {
		if( DataControl.IsContinue )
		{
			// On continue, the saved queue is replayed level by level with fresh random picks, and
			// counting starts from the continue score.
			spawnQueue = DataControl.SpawnQueue;
			m_iSpawnCount = DataControl.ContinueScore;
			// Placed before any obstacle, for the case where the best score equals the continue
			// score.
			MakeBestLine( new Vector3(0,-1.5f,0) );
			int[] arr = spawnQueue.ToArray();

			for( int i = 0; i < arr.Length; i++ )
			{
				m_iSpawnCount++;
				// Decodes each entry; for example, 2005 gives level 2 and index 5.
				int iLevel = arr[i] / 1000;
				int iIndex = arr[i] % 1000;
				int iRand = 0;

				// The first replayed obstacle avoids its saved index, and later ones avoid the
				// previous pick.
				if( i == 0 )
				{
					iRand = GetRandomIndexExcludeIndex(iLevel, iIndex);
				}
				else
				{
					iRand = GetRandomIndexExcludeIndex(iLevel, m_iPreRand);
				}
				MakeObstacle( iLevel, iRand );
				arr[i] = iLevel * 1000 + iRand;
				m_iPreRand = iRand;
			}
		}
		else
		{
			for(int i = 0; i < createTrapCount; i++) {
				AddRandomObstacle(0);
			}
		}
	}

	/// <summary>
	/// Builds every index of the level's list except excludeIndex and picks one at random; an
	/// exclude of -1 leaves all indices eligible.
	/// </summary>
	private int GetRandomIndexExcludeIndex(int iLevel, int excludeIndex) {
		List<int> l_List = new List<int> ();

		for (int i = 0; i < p_ObstacleListScript[iLevel].obj.Length; i++) {
			if( i != excludeIndex )
			{
				l_List.Add( i );
			}
		}

		return l_List[Random.Range(0, l_List.Count)];
	}

	private void AddRandomObstacle(int iLevel) {
		m_iSpawnCount++;

		// The exclusion uses the previous index even when the level changes.
		m_iPreRand = GetRandomIndexExcludeIndex( iLevel, m_iPreRand );

		MakeObstacle (iLevel, m_iPreRand);
	}

	private void MakeObstacle(int iLevel, int iIndex) {
		Vector3 newPos = new Vector3 (0, 2.5f, 0);

		// The first obstacle sits at y = 2.5 and each later one 6.4 above the last: 2.5, 8.9,
		// 15.3.
		if(preObject != null) {
			newPos = new Vector3 (preObject.transform.position.x, preObject.transform.position.y + 6.4f, preObject.transform.position.z);
		}

		GameObject obstacle = (GameObject)Instantiate(p_ObstacleListScript[iLevel].obj[iIndex], newPos, Quaternion.identity);
		obstacle.transform.parent = SpawnObstacle.transform;


		preObject = obstacle;

		GameObject deco_Check = obstacle.transform.FindChild ("score_check").gameObject;
		
		MakeBestLine (deco_Check.transform.position);

		// A friend slot is added only when logged in and friend data exists for this spawn number.
		if(FacebookControl.IsLoggedIn() && DataControl.FriendData_GetCount( m_iSpawnCount ) > 0 ) {
			GameObject goFBSlot = GameObject.Instantiate( FB_Slot_Pre );
			goFBSlot.transform.parent = obstacle.transform;
			goFBSlot.transform.localPosition = deco_Check.transform.localPosition;
			goFBSlot.GetComponent<FBSlotScript>().SetScore( m_iSpawnCount );
		}

		spawnQueue.Enqueue( iLevel * 1000 + iIndex );
		// Keeps only the newest createTrapCount codes.
		if( spawnQueue.Count > createTrapCount ) {
			spawnQueue.Dequeue();
		}
	}

	private void MakeBestLine( Vector3 pos )
	{
		// The line goes at the obstacle whose spawn number equals the best score.
		if( m_iSpawnCount == DataControl.Best_Score )
		{
			GameObject gLine = GameObject.Instantiate( Best_Line_Pre );
			gLine.transform.SetParent( SpawnObstacle.transform );
			gLine.transform.position = pos;
		}
	}

	public void SaveSpawnQueue() {
		DataControl.SpawnQueue = spawnQueue;
	}

	public Queue<int> GetQueue() {
		return spawnQueue;
	}

	public int GetLevelInfo() {
		if( spawnQueue.Count > 0 ) {
			// Returns the oldest queued code plus 1001, or 0 when the queue is empty.
			return (spawnQueue.ToArray()[0] + 1001);
		}
		return 0;
	}
}
