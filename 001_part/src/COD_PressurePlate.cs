/*
 * Acts as a plate that reports a block resting on it to a target object. It registers with the
 * target at Start and then polls twice a second. Each poll casts two forward rays and turns the
 * plate on or off. The target only receives ButtonDown or ButtonUp messages when that state
 * changes.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class COD_PressurePlate : MonoBehaviour
{
	public bool activated;

	public GameObject target;

	public Material onMat;

	public Material offMat;

	private RaycastHit hit1;

	private RaycastHit hit2;

	public virtual void Start()
	{
		if (target != null)
		{
			target.SendMessage("RegisterButton", SendMessageOptions.DontRequireReceiver);
		}
		// Without a target the loop still runs but skips every check.
		StartCoroutine_Auto(CheckPlate());
	}

	public virtual IEnumerator CheckPlate()
	{
		while (true)
		{
			if (target != null)
			{
				// Both rays start 5 units behind the plate at y + 1, one unit apart in x. They
				// count as a block only if they hit the same transform named "Block".
				if (Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 1, transform.position.z - 5), Vector3.forward, out hit1, 10))
				{
					if (Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y + 1, transform.position.z - 5), Vector3.forward, out hit2, 20))
					{
						if (hit1.transform == hit2.transform)
						{
							if (hit1.collider.transform.name == "Block")
							{
								Activate(true);
							}
							else
							{
								Activate(false);
							}
						}
						else
						{
							Activate(false);
						}
					}
					else
					{
						Activate(false);
					}
				}
				else
				{
					Activate(false);
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	public virtual void Activate(bool down)
	{
		if (down)
		{
			// The activated flag keeps repeated polls from resending messages. The material is
			// still reapplied on every call.
			if (!activated)
			{
				target.SendMessage("ButtonDown", SendMessageOptions.DontRequireReceiver);
				activated = true;
			}
			renderer.material = onMat;
		}
		else
		{
			if (activated)
			{
				target.SendMessage("ButtonUp", SendMessageOptions.DontRequireReceiver);
				activated = false;
			}
			renderer.material = offMat;
		}
	}
}
