using UnityEngine; 
using NaughtyAttributes;

/// <summary>
/// Has no behaviour of its own yet; both Unity callbacks are empty.
/// </summary>
public class ComboShell : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		
	}
}
