/*
 * Spawns one fruit or bomb prefab as a child on start; with haveBoom set, one start in five spawns
 * a bomb. A preset indexFruits is kept if unlocked, otherwise indices are redrawn until one whose
 * unlock level the saved level has reached.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomFruits : MonoBehaviour
{
    public bool haveBoom = false;
    public int indexFruits = -1;
    private void Start()
    {
        if (haveBoom)
        {
            // Range(0, 5) yields 0 to 4, so a bomb has a one-in-five chance.
            int _index = UnityEngine.Random.Range(0, 5);
            if (_index == 0)
            {
                CreateBooms();
            }
            else
            {
                CreateFruits();
            }
        }
        else
        {
            CreateFruits();
        }

    }
    void CreateFruits()
    {
        int _levCount = PlayerPrefs.GetInt("LevCount");
        bool breakWhile = true;
        // Indices without an entry in listIndexFruits count as unlocked.
        while (breakWhile)
        {
            breakWhile = false;

            if (indexFruits == -1)
            {
                indexFruits = UnityEngine.Random.Range(0, Modules.listFriuts.Count);

            }
            for (int i = 0; i < Modules.listIndexFruits.Count; i++)
            {
                if (indexFruits == Modules.listIndexFruits[i].index)
                {
                    if (_levCount < Modules.listIndexFruits[i].level)
                    {
                        breakWhile = true;
                        indexFruits = -1;
                    }
                    break;
                }
            }
        }

        Instantiate(Modules.listFriuts[indexFruits], transform);
        // Only fruits are counted; bombs are not.
        Modules.TotalFruit++;
    }

    void CreateBooms()
    {
        int _levCount = PlayerPrefs.GetInt("LevCount");
        bool breakWhile = true;
        while (breakWhile)
        {
            breakWhile = false;

            if (indexFruits == -1)
            {
                // Picks index 1 with chance one in four and index 0 otherwise, then checks it
                // against listIndexBooms.
                int _boomOrBomb = UnityEngine.Random.Range(0, 4);
                if (_boomOrBomb == 0)
                {
                    indexFruits = 1;
                }
                else
                {
                    indexFruits = 0;
                }
            }
            for (int i = 0; i < Modules.listIndexBooms.Count; i++)
            {
                if (indexFruits == Modules.listIndexBooms[i].index)
                {
                    if (_levCount < Modules.listIndexBooms[i].level)
                    {
                        breakWhile = true;
                        indexFruits = -1;
                    }
                    break;
                }
            }


        }

        Instantiate(Modules.listBooms[indexFruits], transform);
    }
}
