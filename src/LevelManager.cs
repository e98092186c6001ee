using System.Collections;
using UnityEngine;

/// <summary>
/// Brings a dead unit back: a fresh instance of its prefab, delay seconds later, where it died.
/// </summary>
public class LevelManager : Singleton<LevelManager>
{
    public GameObject unit1Prefab;
    public GameObject unit2Prefab;

    public void SpawnUnit1(float delay, Vector2 position)
    {
        StartCoroutine(SpawnUnit(unit1Prefab, delay, position));
    }
    public void SpawnUnit2(float delay, Vector2 position)
    {
        StartCoroutine(SpawnUnit(unit2Prefab, delay, position));
    }
    IEnumerator SpawnUnit(GameObject prefab, float delay, Vector2 position)
    {
        yield return new WaitForSeconds(delay);
        GameObject unit = Instantiate(prefab);
        unit.transform.position = position;
    }
}
