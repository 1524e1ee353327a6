/*
 * Inventory slot that spawns items for dragging, tracks how many remain, and prices the next one
 * from pending credits: a free credit makes it cost 0 and a half credit makes it cost/2. Setup
 * must run first to find the level manager, whose itemCosts total Interact raises and Replace
 * lowers.
 */
using UnityEngine;
using System.Collections;

public class COD_SpawnItem : MonoBehaviour
{
	public GameObject @object;
	public GameObject item;
	public string itemName;
	private COD_ItemPlacement itemScr;
	public int quantity;
	public int cost;
	private int currentCost;
	
	private GameObject inputMgr;
	private COD_InputManager inputScr;
	private GameObject levelMgrObj;
	private COD_LevelManager levelMgr;

	public UIText qDisp;
	public UIText cDisp;
	
	private int refCount=0;
	private int freeCount=0;
	
	private bool canSpawn=true;
	
	public void Interact ()
	{
		if(quantity > 0)
		{
			// New items start at the origin with z -3, then Placement puts them into drag mode;
			// val records the price paid so that Replace can undo it.
			item = (GameObject)Object.Instantiate(@object, new Vector3(0,0,0), Quaternion.identity);
			item.name = itemName;
			
			Vector3 temp = item.transform.position;
			temp.z = -3;
			item.transform.position = temp;

			itemScr = (COD_ItemPlacement)item.GetComponent(typeof(COD_ItemPlacement));
			itemScr.Placement();
			itemScr.spawner = this;
			itemScr.val = currentCost;
			// Each spawn uses the credit its price came from: a pending free credit, else a pending
			// half credit.
			if(refCount > 0 && freeCount == 0)
			{
				itemScr.wasHalf = true;
				refCount--;
			}
			if(freeCount > 0)
			{
				itemScr.wasFree = true;
				freeCount--;
			}
				
			levelMgr.itemCosts += currentCost;
			
			quantity-=1;
			UpdateCosts();
			qDisp.ChangeText(quantity.ToString());
		}
	}
	
	public void UpdateQuantity (int newQ)
	{
		quantity = newQ;
		qDisp.ChangeText(quantity.ToString());
	}
	
	/// <summary>
	/// Undoes a spawn: the item comes back, together with the half or free credit it used.
	/// </summary>
	public void Replace(int val, bool half, bool free)
	{
		quantity += 1;
		if(half)
		{
			refCount += 1;
			UpdateCosts();
		}

		if(free)
		{
			freeCount += 1;
			UpdateCosts();
		}
		
		levelMgr.itemCosts -= val;
		qDisp.ChangeText(quantity.ToString());
	}
	
	/// <summary>
	/// Refund adds a half-price credit; FullRefund adds a free one.
	/// </summary>
	public void Refund()
	{
		quantity += 1;
		refCount += 1;
		UpdateCosts();
		qDisp.ChangeText(quantity.ToString());
	}
	
	public void FullRefund()
	{
		quantity += 1;
		freeCount += 1;
		UpdateCosts();
		qDisp.ChangeText(quantity.ToString());
	}
	
	/// <summary>
	/// Halving uses integer maths, so cost 5 gives 2.
	/// </summary>
	public void UpdateCosts()
	{
		if(freeCount > 0)
			currentCost = 0;
		else if(refCount > 0)
			currentCost = cost/2;
		else
			currentCost = cost;
			
		cDisp.ChangeText(currentCost.ToString());
	}
	
	public IEnumerator Setup()
	{
		inputMgr = GameObject.Find("InputManager");
		inputScr = (COD_InputManager)inputMgr.GetComponent(typeof(COD_InputManager));
		levelMgrObj = GameObject.FindGameObjectWithTag("LevelManager");
		levelMgr = (COD_LevelManager)levelMgrObj.GetComponent(typeof(COD_LevelManager));

		// Waits one frame before showing the first price.
		yield return null;
		
		UpdateCosts();
	}
	
	/// <summary>
	/// Hides the count and fades the icon to quarter opacity.
	/// </summary>
	public void Hide()
	{
		qDisp.gameObject.SetActive(false);
		Color col = transform.renderer.material.color;
		col.a = .25f;
		transform.renderer.material.color = col;
	}
}
