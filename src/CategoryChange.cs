/*
 * Shows only the chosen object of a set and hides every other one; num must be a valid index.
 */
using UnityEngine;

public class CategoryChange : MonoBehaviour 
{
    public GameObject[] category;

    public void ChangeCategory(int num)
    {
        foreach (GameObject obj in category)
        {
            obj.SetActive(false);
        }
        category[num].SetActive(true);
    }
}
