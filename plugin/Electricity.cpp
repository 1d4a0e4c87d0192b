// Electricity: wires lie on cell edges and join cell corners into networks (union-find). An item
// plugs into the corner its outlet names (0 bottom-right, 1 top-right) when a wire reaches it.
// Producers feed the consumers of their network, shared out in proportion when demand passes supply.
// m_electricity = (supply << 4) | value: value is the output of a producer, what a consumer
// receives, or the demand of the network on a wire cell; each nibble is capped at 15.
#include "Sim.h"
#include <algorithm>
#include <vector>

namespace {
int Find(std::vector<int>& parent, int k) {
	while (parent[k] != k) { parent[k] = parent[parent[k]]; k = parent[k]; }
	return k;
}
}

extern "C" int32_t DllProcessElectricity(CCell* g, const ItemData* it, double simuTime, double dt) {
	Sim& s = g_sim;
	(void)simuTime; (void)dt;
	if (!g || !it) return -2;
	if (s.W == 0) return -1;
	const int W = s.W, H = s.H, CH = H + 1, NC = (W + 1) * CH;
	if ((int)s.supply.size() != NC) { s.supply.assign(NC, 0); s.demand.assign(NC, 0); s.parent.assign(NC, 0); s.stamp.assign(NC, -1); }
	std::vector<int>& parent = s.parent;
	std::vector<int>& wired = s.stamp;	// call stamp of corners reached by a wire
	const int stamp = (int)(++s.tick & 0x7fffffff);
	auto touch = [&](int k) {
		if (wired[k] != stamp) { wired[k] = stamp; parent[k] = k; s.supply[k] = s.demand[k] = 0; }
	};
	auto join = [&](int a, int b) {
		touch(a); touch(b);
		a = Find(parent, a); b = Find(parent, b);
		if (a != b) parent[a] = b;
	};

	std::vector<int> cells;
	for (int x = 0; x < W; x++) {
		for (int y = 0; y < H; y++) {
			CCell& c = g[x * H + y];
			if (c.electricity) c.electricity = 0;
			if (c.flags & Flag_HasWireRight) join((x + 1) * CH + y, (x + 1) * CH + y + 1);
			if (c.flags & Flag_HasWireTop) join(x * CH + y + 1, (x + 1) * CH + y + 1);
			if ((c.flags & (Flag_HasWireRight | Flag_HasWireTop)) || it[c.contentId].electricValue) cells.push_back(x * H + y);
		}
	}
	auto outlet = [&](int i) { return (i / H + 1) * CH + i % H + (it[g[i].contentId].electricOutlet ? 1 : 0); };
	for (int i : cells) {
		int v = it[g[i].contentId].electricValue, k = outlet(i);
		if (!v || wired[k] != stamp) continue;
		int r = Find(parent, k);
		(v > 0 ? s.supply[r] : s.demand[r]) += std::abs(v);
	}
	for (int i : cells) {
		CCell& c = g[i];
		int v = it[c.contentId].electricValue, k = v ? outlet(i) : (c.flags & Flag_HasWireRight) ? (i / H + 1) * CH + i % H : (i / H) * CH + i % H + 1;
		if (wired[k] != stamp) continue;
		int r = Find(parent, k), sup = s.supply[r], dem = s.demand[r], value = dem;
		if (v > 0) value = dem >= sup ? v : (v * dem + sup - 1) / sup;
		else if (v < 0) value = dem <= sup ? -v : -v * sup / dem;
		c.electricity = (uint8_t)((std::min(15, sup) << 4) | std::min(15, value));
	}
	return (int32_t)cells.size();
}
