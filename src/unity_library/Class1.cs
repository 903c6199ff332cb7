/*
 * An empty class in the unity_library namespace, with no members.
 */
using UnityEngine;

namespace unity_library {
	public class Class1 {

	}
}
