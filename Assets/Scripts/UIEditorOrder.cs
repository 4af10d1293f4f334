/*
 * Represents one editable order row: a dropdown for item type and an input for quantity, reporting
 * changes to m_UIEditor, which rebuilds the target's order lists.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEditorOrder : MonoBehaviour {

    public Dropdown m_DropDown;
    public InputField m_InputField;
    public Text m_CaptionText;
    public int index = 0;
    public UIEditor m_UIEditor;
    

	// Use this for initialization
	void Awake ()
    {
        // index is zero-based but the caption counts from 1.
        m_CaptionText.text = "Order: " + (index + 1).ToString();
        
    }
	
	void Start () {
	
	}

    void Update ()
    {
	
	}

    public void OnValueChanged(int value)
    {
        m_UIEditor.OnOrdersChanged();
        
    }

    public void OnEndEdit()
    {
        
    }

    public void SetOrder(int type, int quantity)
    {
        // Dropdown entry 0 stands for no order, so type -1 maps to entry 0 and type 2 to entry 3.
        m_DropDown.value = type + 1;
        m_InputField.text = quantity.ToString();
    }
}
