/*
 * Displays one medal slot. Start loads the definition for its index, finds the "uplight" and
 * "backlight" children, then reapplies any level set earlier. Setting currentLevel switches the
 * animator and glow objects on for levels above 0 and lights the first currentLevel of maxlevel
 * stars.
 */
using UnityEngine;

public class MedalItem : MonoBehaviour
{
		public int index = 1;
		public GameObject[] stars;
		public GameObject down_light;
		public GameObject tip;
		public GameObject txt_name;
		public GameObject txt_level;
		public GameObject txt_des;

		private GameObject up_light;
		private GameObject backlight;

		private Animator _animator;
		private int _maxlevel;
		private int _currentLevel;
		public MedalData info;

		void Start ()
		{
				info = MedalConfig.getData (index);
				_maxlevel = info.maxlevel;
				up_light = transform.Find ("uplight").gameObject;
				backlight = transform.Find ("backlight").gameObject;
				_animator = GetComponent<Animator> ();
				// Medal can set currentLevel before Start has run. That setter stopped early
				// because _animator was still null, so reassigning the stored value applies the
				// visuals now.
				currentLevel = _currentLevel;
		}

		void Update ()
		{
		}

		public int currentLevel {
				set {
						_currentLevel = value;
						// Before Start only the value is stored, since the glow children and
						// animator are not yet looked up.
						if (_animator == null)
								return;
						if (_currentLevel == 0) {
								_animator.enabled = false;
								down_light.SetActive (false);
								up_light.SetActive (false);
								backlight.SetActive (false);
						} else {
								_animator.enabled = true;
								down_light.SetActive (true);
								up_light.SetActive (true);
								backlight.SetActive (true);
						}
						// The loop runs to maxlevel, so stars needs that many entries, each with a
						// "light" child. With maxlevel 4 and level 2, stars 0 and 1 are lit and
						// stars 2 and 3 are dark.
						for (int i = 0; i < _maxlevel; i++) {
								GameObject g = stars [i];
								if (i < _currentLevel) {
										g.transform.Find ("light").gameObject.SetActive (true);
								} else {
										g.transform.Find ("light").gameObject.SetActive (false);
								}
						}
				}
				get {
						return _currentLevel;
				}
		}
}
