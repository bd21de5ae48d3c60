/*
 * Holds joystick button bindings for LDrift, RDrift, SpeedUp, Breake, EBreake and StartKey. Set1P
 * and Set2P map the same buttons (4, 5, 0, 1, 3, 6) to joystick 1 or joystick 2, and the field
 * defaults match Set1P. KeyConfig itself has empty Start and Update.
 */
using UnityEngine;

public class KeyConfig : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
public class KeyData
{
    public KeyCode LDrift = KeyCode.Joystick1Button4;
    public KeyCode RDrift = KeyCode.Joystick1Button5;
    public KeyCode SpeedUp = KeyCode.Joystick1Button0;
    public KeyCode Breake = KeyCode.Joystick1Button1;
    public KeyCode EBreake = KeyCode.Joystick1Button3;
    public KeyCode StartKey = KeyCode.Joystick1Button6;
	
	public void Set1P()
	{
		LDrift = KeyCode.Joystick1Button4;
		RDrift = KeyCode.Joystick1Button5;
		SpeedUp = KeyCode.Joystick1Button0;
		Breake = KeyCode.Joystick1Button1;
		EBreake = KeyCode.Joystick1Button3;
	    StartKey = KeyCode.Joystick1Button6;
	}
	public void Set2P()
	{
		LDrift = KeyCode.Joystick2Button4;
		RDrift = KeyCode.Joystick2Button5;
		SpeedUp = KeyCode.Joystick2Button0;
		Breake = KeyCode.Joystick2Button1;
		EBreake = KeyCode.Joystick2Button3;
	    StartKey = KeyCode.Joystick2Button6;
	}
}
