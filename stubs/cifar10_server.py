# Stand-in for the CIFAR-10 data server that src/CIFAR10Reader.cs downloads from (urlLabel,
# urlImage, urlJson). It makes up a synthetic, learnable CIFAR-10 look-alike from a fixed seed:
#   cifar10_labels.js      "var labels=[d, d, ...];"  (label i at character 12 + 3i)
#   cifar10_batch_N.png    N=0..49, 1024x1000 RGB; row i = image 1000N+i, pixel (x,y) at column 32y+x
#   cifar10_snapshot.json  random net with the layers of TestConvNet.MakeTrainer
# Run:  python3 stubs/cifar10_server.py PORT     then start the program with
#       http_proxy=http://127.0.0.1:PORT  (proxy-form and plain-path GETs both work).
import json, math, random, struct, sys, threading, zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

SEED, N_BATCH, PER = 1234, 50, 1000
_r = random.Random(SEED)
LABELS = [_r.randrange(10) for _ in range(N_BATCH * PER)]
NOISE = bytes(_r.randrange(41) for _ in range(1 << 18))  # shared noise table, values 0..40
C, M = 46, 7  # canvas size, max offset

def shape(c, u, v):  # u, v: coordinates relative to the canvas centre
    a, b = abs(u), abs(v)
    return [u * u + v * v <= 64, a <= 7 and b <= 7, b <= 3 and a <= 12, a <= 3 and b <= 12,
            (a <= 2 or b <= 2) and a <= 11 and b <= 11, 25 <= u * u + v * v <= 100,
            -8 <= v <= 8 and a <= (v + 8) * 0.7, abs(u - v) <= 3 and a <= 11 and b <= 11,
            a <= 11 and b <= 11 and ((u + 12) // 4 + (v + 12) // 4) % 2 == 0,
            (u + 6) ** 2 + v * v <= 16 or (u - 6) ** 2 + v * v <= 16][c]

CANVAS = [[[shape(c, x - C // 2, y - C // 2) for x in range(C)] for y in range(C)] for c in range(10)]
# (background, foreground) colour per class, kept in 0..215 so adding noise never overflows
COLS = [((150, 190, 215), (200, 200, 200)), ((40, 40, 60), (200, 30, 30)), ((170, 190, 120), (90, 60, 30)),
        ((120, 100, 80), (210, 170, 110)), ((60, 120, 40), (150, 110, 60)), ((90, 140, 60), (200, 200, 170)),
        ((40, 110, 40), (110, 200, 60)), ((160, 130, 90), (60, 40, 20)), ((30, 70, 160), (190, 190, 190)),
        ((100, 100, 100), (210, 200, 20))]

def jit(rng, col):
    return bytes(max(0, min(215, v + rng.randint(-25, 25))) for v in col)

def batch_png(n):
    rng, rows = random.Random(SEED * 1000 + n), []
    for k in range(n * PER, (n + 1) * PER):
        c = LABELS[k]
        bg, fg = jit(rng, COLS[c][0]), jit(rng, COLS[c][1])
        dx, dy = rng.randint(-M, M), rng.randint(-M, M)
        cv, x0 = CANVAS[c], C // 2 - 16 + dx
        clean = b"".join(fg if m else bg for y in range(32) for m in cv[C // 2 - 16 + dy + y][x0:x0 + 32])
        o = rng.randrange(len(NOISE) - 3072)
        rows.append(b"\0" + bytes(map(int.__add__, clean, NOISE[o:o + 3072])))
    def chunk(t, d):
        return struct.pack(">I", len(d)) + t + d + struct.pack(">I", zlib.crc32(t + d))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", 1024, PER, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(b"".join(rows), 6)) + chunk(b"IEND", b""))

def labels_js():
    return ("var labels=[" + ", ".join(map(str, LABELS)) + "];").encode()

def snapshot():
    rng = random.Random(SEED + 7)
    def vol(d, vals, sx=1):
        return {"sx": sx, "sy": sx, "depth": d, "w": {str(i): v for i, v in enumerate(vals)}}
    def weights(sx, d, nf):
        s = math.sqrt(1.0 / (sx * sx * d))
        return {"l1_decay_mul": 0, "l2_decay_mul": 1,
                "filters": [vol(d, [round(rng.gauss(0, s), 6) for _ in range(sx * sx * d)], sx) for _ in range(nf)],
                "biases": vol(nf, [0.0] * nf)}
    L, s, d = [{"layer_type": "input", "out_sx": 32, "out_sy": 32, "out_depth": 3}], 32, 3
    for nf in (16, 20, 20):
        L.append(dict(layer_type="conv", sx=5, sy=5, stride=1, pad=2, in_depth=d, out_sx=s, out_sy=s,
                      out_depth=nf, **weights(5, d, nf)))
        L.append({"layer_type": "relu", "out_sx": s, "out_sy": s, "out_depth": nf})
        d, s = nf, s // 2
        L.append({"layer_type": "pool", "sx": 2, "sy": 2, "stride": 2, "pad": 0, "in_depth": d,
                  "out_sx": s, "out_sy": s, "out_depth": d})
    L.append(dict(layer_type="fc", num_inputs=s * s * d, out_sx=1, out_sy=1, out_depth=10, **weights(1, s * s * d, 10)))
    L.append({"layer_type": "softmax", "num_inputs": 10, "out_sx": 1, "out_sy": 1, "out_depth": 10})
    return json.dumps({"layers": L}).encode()

CACHE, LOCK = {}, threading.Lock()

def content(name):
    if name == "cifar10_labels.js": return labels_js, "application/javascript"
    if name == "cifar10_snapshot.json": return snapshot, "application/json"
    if name.startswith("cifar10_batch_") and name.endswith(".png"):
        n = name[14:-4]
        if n.isdigit() and int(n) < N_BATCH and str(int(n)) == n:
            return (lambda: batch_png(int(n))), "image/png"
    return None, None

class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        name = urlsplit(self.path).path.rsplit("/", 1)[-1]
        make, ctype = content(name)
        if make is None:
            return self.send_error(404)
        with LOCK:
            body = CACHE.get(name)
        if body is None:
            body = make()
            with LOCK:
                CACHE[name] = body
        self.send_response(200)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *a):
        pass

if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8000
    print("cifar10 stub on 127.0.0.1:%d" % port, flush=True)
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
