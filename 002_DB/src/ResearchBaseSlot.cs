/*
 * Turns a slot's researching effect on only when the given tree number equals this slot's tree.
 */
using UnityEngine;

public class ResearchBaseSlot : MonoBehaviour {
    public int tree;
	public GameObject researchingEffect;


	public void UpdateEffect(int researchingTree)
    {
        if (researchingTree == tree)
        {
            researchingEffect.SetActive(true);
        }
        else
        {
            researchingEffect.SetActive(false);
        }
    }
}
