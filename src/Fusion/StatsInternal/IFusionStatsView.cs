/*
 * Contract for a stats view that is set up, laid out and refreshed; its lowercase members match
 * Unity component properties.
 */
using Fusion.StatsInternal;
using UnityEngine;

namespace Fusion.StatsInternal {
	public interface IFusionStatsView {
		void   Initialize();
		void   CalculateLayout();
		void   Refresh();
		bool   isActiveAndEnabled { get; }
		Transform transform { get; }
	}
}
