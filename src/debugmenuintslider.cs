/*
 * Shows an integer menu item on a stepped UISlider with a numeric label, pushing item values into
 * the slider and slider moves back into the item.
 */
using UnityEngine;

public class debugmenuintslider : debugmenucomponent
{
	public UISlider Slider;
	public UILabel SliderValueLabel;	
	
	public override void SetupComponent ()
	{
		base.SetupComponent();
		
		// Normalises the integer into 0..1, e.g. min 0, max 10, value 3 gives 0.3; eleven steps
		// give one stop per integer.
		Slider.value = (float)(oItem.GetInt() - oItem.MinIntValue)/(float)(oItem.MaxIntValue - oItem.MinIntValue);
		Slider.numberOfSteps = (oItem.MaxIntValue - oItem.MinIntValue) + 1;
		UpdateSliderValueText();
	}
	
	private void UpdateSliderValueText()
	{
		SliderValueLabel.text = oItem.GetInt().ToString();
	}
	
	private void OnSliderChange(float val)
	{
		oItem.UpdateIntValue(val);
		UpdateSliderValueText();
	}
	/// <summary>
	/// Parameterless entry reads the slider's current position, then refreshes the label.
	/// </summary>
	public void OnSliderChange()
	{
		OnSliderChange(Slider.value);
	}
	
	public override void ValueChanged ()
	{
		Slider.value = (float)(oItem.GetInt() - oItem.MinIntValue)/(float)(oItem.MaxIntValue - oItem.MinIntValue);
		Slider.numberOfSteps = (oItem.MaxIntValue - oItem.MinIntValue) + 1;
		UpdateSliderValueText();
	}
}
