// Native world simulation: entry points for init, reset, close and the debug callback.
#include "Sim.h"
#include <cstdarg>
#include <cstdio>
#include <thread>

Sim g_sim;
static void (*s_log)(const char*) = nullptr;

void Log(const char* fmt, ...) {
	if (!s_log) return;
	char buf[512];
	va_list args;
	va_start(args, fmt);
	vsnprintf(buf, sizeof(buf), fmt, args);
	va_end(args);
	s_log(buf);
}

// Runs fn over [0,n) split in nbThreads chunks; every thread is joined before returning.
void ParallelFor(int n, void (*fn)(void*, int, int), void* ctx) {
	int t = g_sim.nbThreads < 1 ? 1 : g_sim.nbThreads;
	if (t > n) t = n < 1 ? 1 : n;
	int chunk = (n + t - 1) / t;
	std::vector<std::thread> threads;
	for (int k = 1; k < t; k++) {
		int b = k * chunk, e = b + chunk < n ? b + chunk : n;
		if (b < e) threads.emplace_back(fn, ctx, b, e);
	}
	fn(ctx, 0, chunk < n ? chunk : n);
	for (auto& th : threads) th.join();
}

extern "C" {

void DllSetDebugFunction(void (*fp)(const char*)) { s_log = fp; }

void DllInit(int32_t nbThreads) {
	g_sim.nbThreads = nbThreads < 1 ? 1 : (nbThreads > 64 ? 64 : nbThreads);
	Log("World simulation initialised with %d threads", g_sim.nbThreads);
}

void DllResetSimu(int2 gs) {
	Sim& s = g_sim;
	if (gs.x < 3 || gs.y < 3) { Log("DllResetSimu: bad grid size %dx%d", gs.x, gs.y); s.W = s.H = 0; return; }
	int nbThreads = s.nbThreads;
	s = Sim();
	s.nbThreads = nbThreads;
	s.W = gs.x; s.H = gs.y;
	size_t n = (size_t)gs.x * gs.y;
	s.flow.assign(n * 4, 0.f);
	s.info.assign(n, 0);
	Log("World simulation reset for a %dx%d grid", gs.x, gs.y);
}

void DllClose() {
	int nbThreads = g_sim.nbThreads;
	g_sim = Sim();
	g_sim.nbThreads = nbThreads;
	Log("World simulation closed");
}

}
