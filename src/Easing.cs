/*
 * Pure static easing functions that map a progress value k to an eased value, grouped by curve
 * family into nested classes that each offer In, Out and InOut. In starts slowly, Out ends slowly,
 * and InOut runs a compressed In over the first half and a shifted Out over the second. Nothing
 * clamps k, so values outside 0 to 1 simply extend each formula.
 */
using UnityEngine;

public class Easing {

	/// <summary>
	/// Identity curve: the output equals the progress unchanged.
	/// </summary>
	public static float Linear(float k) { return k; }

	public class Quadratic {

		public static float In(float k) { return k * k; }

		public static float Out(float k) { return k * (2f - k); }

		public static float InOut(float k) {
			// `(k *= 2f) < 1f` doubles k and tests it in one step, and the `--k` that follows
			// changes k before its later uses in the same expression; for example, k = 0.75
			// becomes 1.5, then 0.5, giving -0.5 * (0.5 * -1.5 - 1) = 0.875.
			if ((k *= 2f) < 1f) return 0.5f * k * k;
			return -0.5f * (--k * (k - 2) - 1);
		}

	}

	public class Cubic {

		public static float In(float k) { return k * k * k; }

		/// <summary>
		/// Shifting k down by one makes the cube negative; for example, k = 0.5 gives 1 + (-0.5)^3
		/// = 0.875.
		/// </summary>
		public static float Out(float k) { return 1f + (--k) * k * k; }
		
		public static float InOut(float k) {
			if ((k *= 2f) < 1) return 0.5f * k * k * k;
			return 0.5f * ((k -= 2) * k * k + 2);
		}

	}

	public class Quartic {

		public static float In(float k) { return k * k * k * k; }

		public static float Out(float k) { return 1f - (--k) * k * k * k; }
		
		public static float InOut(float k) {
			if ((k *= 2f) < 1) return 0.5f * k * k * k * k;
			return -0.5f * ((k -= 2f) * k * k * k - 2f);
		}

	}

	public class Quintic {

		public static float In(float k) { return k * k * k * k * k; }

		public static float Out(float k) { return 1f + (--k) * k * k * k * k; }
		
		public static float InOut(float k) {
			if ((k *= 2f) < 1) return 0.5f * k * k * k * k * k;
			return 0.5f * ((k -= 2f) * k * k * k * k + 2f);
		}

	}

	public class Sinusoidal {

		public static float In(float k) { return 1f - Mathf.Cos(k * Mathf.PI / 2f); }

		public static float Out(float k) { return Mathf.Sin(k * Mathf.PI / 2f); }

		public static float InOut(float k) { return 0.5f * (1f - Mathf.Cos(Mathf.PI * k)); }

	}

	public class Exponential {

		/// <summary>
		/// Without the guard, k = 0 would give 1024^-1, which is about 0.001 rather than 0; at k =
		/// 0.5 the result is 1024^-0.5 = 0.03125.
		/// </summary>
		public static float In(float k) { return k == 0f ? 0f : Mathf.Pow(1024f, k - 1f); }

		/// <summary>
		/// At k = 1 the formula gives 1 - 2^-10, which is slightly below 1, so the guard snaps the
		/// end exactly to 1.
		/// </summary>
		public static float Out(float k) { return k == 1f ? 1f : 1f - Mathf.Pow(2f, -10f * k); }

		public static float InOut(float k) {
			if (k == 0f) return 0f;
			if (k == 1f) return 1f;
			if ((k *= 2f) < 1f) return 0.5f * Mathf.Pow(1024f, k - 1f);
			return 0.5f * (-Mathf.Pow(2f, -10f * --k) + 2f);
		}
		
	}

	public class Circular {

		public static float In(float k) { return 1f - Mathf.Sqrt(1f - k * k); }

		public static float Out(float k) { return Mathf.Sqrt(1f - (--k) * k); }
		
		public static float InOut(float k) {
			if ((k *= 2) < 1f) return -0.5f * (Mathf.Sqrt(1f - k * k) - 1);
			return 0.5f * (Mathf.Sqrt(1f - (k -= 2f) * k) + 1f);
		}

	}

	public class Elastic {

		public static float In(float k) {
			if (k == 0) return 0f;
			if (k == 1f) return 1f;

			// k is first shifted to k - 1, so the power term grows toward 1 as progress nears the
			// end while the sine makes it oscillate around 0.
			return -Mathf.Pow(2f, 10f * (k -= 1f)) * Mathf.Sin((k - 0.1f) * (2f * Mathf.PI) / 0.4f);
		}

		public static float Out(float k) {
			if (k == 0) return 0f;
			if (k == 1f) return 1f;

			// A decaying power of two times a sine, offset by 1, so the output oscillates around 1
			// and settles onto it.
			return Mathf.Pow(2f, -10f * k) * Mathf.Sin((k - 0.1f) * (2f * Mathf.PI) / 0.4f) + 1f;
		}

		public static float InOut(float k) {
			if ((k *= 2f) < 1f) return -0.5f * Mathf.Pow(2f, 10f * (k -= 1f)) * Mathf.Sin((k - 0.1f) * (2f * Mathf.PI) / 0.4f);

            return Mathf.Pow(2f, -10f * (k -= 1f)) * Mathf.Sin((k - 0.1f) * (2f * Mathf.PI) / 0.4f) * 0.5f + 1;
        }

	}

	public class Back {

		static float s = 1.70158f;
		static float s2 = 2.5949095f;

        /// <summary>
        /// Dips below zero early on; for example, In(0.5) = 0.25 * (2.70158 * 0.5 - 1.70158), which
        /// is about -0.088. Out overshoots above 1 in the same way, and InOut uses the larger s2.
        /// </summary>
        public static float In(float k) { return k * k * ((s + 1f) * k - s); }

		public static float Out(float k) { return (k -= 1f) * k * ((s + 1f) * k + s) + 1f; }
		
		public static float InOut(float k) {
			if ((k *= 2f) < 1f) return 0.5f * (k * k * ((s2 + 1f) * k - s2));
			return 0.5f * ((k -= 2f) * k * ((s2 + 1f) * k + s2) + 2f);
		}

	}

	public class Bounce {

		public static float In(float k) {
			// Mirrors Out: the curve is played backwards and flipped, so the bounces come at the
			// start.
			return 1f - Out(1f - k);
		}

		public static float Out(float k) {
			// Four parabolic arcs split at multiples of 1/2.75. At k = 1 the last branch gives
			// 7.5625 * (1 - 2.625/2.75)^2 + 0.984375 = 0.015625 + 0.984375 = 1.
			if (k < (1f / 2.75f)) {
				return 7.5625f * k * k;
			} else if (k < (2f / 2.75f)) {
                return 7.5625f * (k -= (1.5f / 2.75f)) * k + 0.75f;
			} else if (k < (2.5f / 2.75f)) {
                return 7.5625f * (k -= (2.25f / 2.75f)) * k + 0.9375f;
			} else {
                return 7.5625f * (k -= (2.625f / 2.75f)) * k + 0.984375f;
			}
		}

		public static float InOut(float k) {
			// Each half is scaled into half the range; at k = 0.5 the second branch gives Out(0) *
			// 0.5 + 0.5 = 0.5.
			if (k < 0.5f) return In(k * 2f) * 0.5f;
			return Out(k * 2f - 1f) * 0.5f + 0.5f;
		}

	}

}
