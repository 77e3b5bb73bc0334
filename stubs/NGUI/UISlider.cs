// Stand-in for the NGUI kit: UISlider, a progress bar that the user may drag.
public class UISlider : UIProgressBar { }
