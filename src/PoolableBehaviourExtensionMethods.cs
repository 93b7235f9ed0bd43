using UnityEngine;
using SolreVio;
using SolreVio.ObjectPooling;

/// <summary>
/// Extension methods that hand out pooled copies of a prefab instead of instantiating it, so pooled
/// objects are reused.
/// </summary>
public static class PoolableBehaviourExtensionMethods
{
	/// <summary>
	/// Creates a new Object of prefab type.
	/// </summary>
	public static T Create<T>(this T original) where T : PoolableBehaviour
	{
		return original.Create(Vector3.zero, Quaternion.identity, Vector3.one);
	}

	/// <summary>
	/// Creates a new Object of prefab type.
	/// </summary>
	public static T Create<T>(this T original, Vector3 position) where T : PoolableBehaviour
	{
		return original.Create(position, Quaternion.identity, Vector3.one);
	}

	/// <summary>
	/// Creates a new Object of prefab type.
	/// </summary>
	public static T Create<T>(this T original, Vector3 position, Quaternion rotation) where T : PoolableBehaviour
	{
		return original.Create(position, rotation, Vector3.one);
	}

	/// <summary>
	/// Creates a new Object of prefab type.
	/// </summary>
	public static T Create<T>(this T original, Vector3 position, Quaternion rotation, Vector3 scale) where T : PoolableBehaviour
	{
		// Without a pool asset there is nowhere to pull from, and a full pool without overflow
		// refuses the pull, so the caller gets null and must check for it.
		if (original.pool == null)
		{
			Debug.LogWarning("Warning! PoolBehaviour " + original.gameObject.name + " does not have a pool asset referenced.");
			return default(T);
		}

		T objBehaviour = original.pool.instance.Pull<T>(original);
		if (objBehaviour == null)
		{
			return default(T);
		}
		objBehaviour.transform.position = position;
		objBehaviour.transform.rotation = rotation;
		// The scale argument multiplies the prefab's own scale, so passing Vector3.one keeps the
		// prefab's size.
		objBehaviour.transform.localScale = original.transform.localScale.Multiply(scale);
		// Copy runs before OnCreated so that OnCreated sees the values taken from the original.
		objBehaviour.Copy(original);
		objBehaviour.OnCreated();
		return objBehaviour;
	}
}
