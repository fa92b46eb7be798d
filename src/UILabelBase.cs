/*
 * Caches the Text component on this object in Awake for subclasses to use, and throws if there is
 * none.
 */
using UnityEngine;
using UnityEngine.UI;


public class UILabelBase : MonoBehaviour 
{
	public Text textLabel { get; private set; }
	protected virtual void Awake() 
	{	
		textLabel = GetComponent<Text>();
		if(textLabel == null)
		{
			throw new UnityException("Could not find Text component attached to '" + gameObject.name + "'");
		}
	}
}
