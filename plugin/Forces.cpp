// Forces: the weight of walls flows to what holds them. Minerals hold anything; a wall in front of
// a background or a backwall is anchored to it. Each wall hands its load (own weight plus what it
// carries) to the neighbours that are closer to a hold, mostly downward. The load crossing an edge is
// written signed (positive toward +x / +y): m_forceX on the edge with x-1, m_forceY on the edge with
// y-1. A wall that reaches no hold gets an overwhelming force so C# breaks it.
#include "Sim.h"
#include <vector>

extern "C" int32_t DllProcessForces(CCell* g, const ItemData* it, int32_t* cells, int32_t nbCells) {
	Sim& s = g_sim;
	if (!g || !it || (!cells && nbCells > 0)) return -2;
	if (s.W == 0) return -1;
	const int H = s.H, N = s.W * s.H;
	if ((int)s.dist.size() != N) { s.dist.assign(N, -1); s.acc.assign(N, 0.f); }
	for (int i : s.forceTouched) g[i].forceX = g[i].forceY = 0;
	s.forceTouched.clear();

	// Walls of the list: dist -2 until reached from a hold.
	std::vector<int> order;
	for (int k = 0; k < nbCells; k++) {
		int i = cells[k];
		if (i < 0 || i >= N || s.dist[i] != -1) continue;
		const ItemData& d = it[g[i].contentId];
		if (!g[i].contentId || !d.isReceivingForces || d.isMineral) continue;
		s.dist[i] = -2;
		s.acc[i] = d.weight;
		order.push_back(i);
	}
	auto neighbour = [&](int i, int k) {
		int x = i / H, y = i % H;
		if (k == 0) return y > 0 ? i - 1 : -1;
		if (k == 1) return x > 0 ? i - H : -1;
		if (k == 2) return x < s.W - 1 ? i + H : -1;
		return y < H - 1 ? i + 1 : -1;
	};
	auto isHold = [&](int j) { return j >= 0 && g[j].contentId && it[g[j].contentId].isMineral; };

	// Breadth-first distance to a hold; order becomes the visit order.
	std::vector<int> walls(order);
	order.clear();
	for (int i : walls) if (g[i].bgSurfaceId || g[i].backwallId) { s.dist[i] = 0; order.push_back(i); }
	for (int i : walls) {
		if (s.dist[i] != -2) continue;
		for (int k = 0; k < 4; k++) if (isHold(neighbour(i, k))) { s.dist[i] = 1; order.push_back(i); break; }
	}
	for (size_t q = 0; q < order.size(); q++) {
		int i = order[q];
		for (int k = 0; k < 4; k++) {
			int j = neighbour(i, k);
			if (j >= 0 && s.dist[j] == -2) { s.dist[j] = s.dist[i] + 1; order.push_back(j); }
		}
	}

	// Hand the loads over, farthest walls first.
	auto addForce = [&](int i, bool isX, float f) {
		(isX ? g[i].forceX : g[i].forceY) += f;
		s.forceTouched.push_back(i);
	};
	static const float dirWeight[4] = { 4, 1, 1, 1 };
	for (size_t q = order.size(); q-- > 0;) {
		int i = order[q], di = s.dist[i];
		if (di == 0) continue;
		int target[4];
		float total = 0;
		for (int k = 0; k < 4; k++) {
			int j = neighbour(i, k);
			bool ok = j >= 0 && (isHold(j) || (s.dist[j] >= 0 && s.dist[j] < di));
			target[k] = ok ? j : -1;
			if (ok) total += dirWeight[k];
		}
		for (int k = 0; k < 4; k++) {
			int j = target[k];
			if (j < 0) continue;
			float part = s.acc[i] * dirWeight[k] / total;
			if (!isHold(j)) s.acc[j] += part;
			if (k == 0) addForce(i, false, -part);
			else if (k == 1) addForce(i, true, -part);
			else if (k == 2) addForce(j, true, part);
			else addForce(j, false, part);
		}
	}
	for (int i : walls) {
		if (s.dist[i] == -2) addForce(i, false, -1e9f);
		s.dist[i] = -1;
		s.acc[i] = 0;
	}
	return (int32_t)walls.size();
}
