/*
 * Removes its own GameObject as soon as Start runs.
 */
using UnityEngine;

namespace SylaRiaFramework
{
	public class PurchaseAdController : MonoBehaviour {
		
		void Start () {
			Destroy(gameObject);
		}
	}
}
