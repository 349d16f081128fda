// Stand-in for Amplify Color's camera effect (AmplifyColorEffect, colour grading by a LUT); the plug-in is not in the project.
// It keeps the LUT it is given; nothing is drawn.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
	public Texture LutTexture;
}
