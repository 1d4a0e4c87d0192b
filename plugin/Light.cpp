// Lighting of a square: a dry sky cell (open, no background or backwall) sees the sky behind it and
// takes the sun, which also goes down through open water; emitters shine, and light spreads to
// neighbours with a loss per cell. Two sweeps per call; repeated calls settle.
#include "Sim.h"
#include <algorithm>
#include <cmath>
#include <vector>

namespace {

// Sun left after crossing a cell: only sky cells let it through; water dims it.
float PassSun(const CCell& c, const ItemData* it, float v) {
	if (!IsSky(c, it)) return 0;
	if (c.water > 0.01f) v *= (c.flags & Flag_IsLava) ? 0 : 1 - 0.04f * std::min(1.f, c.water);
	return v;
}

int Emit(const CCell& c, const ItemData* it) {
	const ItemData& d = it[c.contentId];
	int v = 0;
	if (c.contentId && d.lightIntensity > 0 && (d.electricValue >= 0 || (c.electricity & 15))) v = std::min(255, d.lightIntensity);
	if ((c.flags & Flag_IsLava) && c.water > 0.05f) v = std::max(v, 160);
	if (c.flags & Flag_IsBurning) v = std::max(v, 200);
	return v;
}

}

extern "C" int32_t DllProcessLightingSquare(CCell* g, const ItemData* it, Vector2 posMin, Vector2 posMax, float sunlight) {
	const Sim& s = g_sim;
	if (!g || !it) return -2;
	if (s.W == 0) return -1;
	const int H = s.H;
	int x0 = std::max(1, (int)std::floor(posMin.x)), y0 = std::max(1, (int)std::floor(posMin.y));
	int x1 = std::min(s.W - 2, (int)std::ceil(posMax.x)), y1 = std::min(H - 2, (int)std::ceil(posMax.y));
	if (x0 > x1 || y0 > y1) return 0;
	const int sh = y1 - y0 + 1;
	std::vector<uint8_t> src((size_t)(x1 - x0 + 1) * sh);
	const float sun = 255 * std::min(1.f, std::max(0.f, sunlight));
	auto arrive = [&](const CCell& c, float v) { return IsSky(c, it) && c.water <= 0.01f ? sun : v; };
	for (int x = x0; x <= x1; x++) {
		float v = sun;
		for (int y = H - 1; y > y1; y--) v = PassSun(g[Idx(x, y)], it, arrive(g[Idx(x, y)], v));
		for (int y = y1; y >= y0; y--) {
			const CCell& c = g[Idx(x, y)];
			v = arrive(c, v);
			src[(size_t)(x - x0) * sh + (y - y0)] = (uint8_t)std::max((int)v, Emit(c, it));
			v = PassSun(c, it, v);
		}
	}
	auto update = [&](int x, int y) {
		const int i = Idx(x, y);
		CCell& c = g[i];
		int loss = Blocked(c, it) ? 80 : 14;
		if (c.water > 0.01f && !(c.flags & Flag_IsLava) && loss < 80) loss += (int)(20 * std::min(1.f, c.water));
		int best = std::max(std::max(g[i - 1].light, g[i + 1].light), std::max(g[i - H].light, g[i + H].light)) - loss;
		c.light = (uint8_t)std::max(best, (int)src[(size_t)(x - x0) * sh + (y - y0)]);
	};
	for (int x = x0; x <= x1; x++) for (int y = y0; y <= y1; y++) update(x, y);
	for (int x = x1; x >= x0; x--) for (int y = y1; y >= y0; y--) update(x, y);
	return 0;
}
