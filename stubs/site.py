#!/usr/bin/env python3
"""Stand-in for the listing site: listing pages of any category path (?page=N), each listing's seller data
(/api/listings/N/seller) and each user's data (/api/users/N) as {"data": {...}}, and the sign-in (POST /login).
The root category has 20 listings and marks its next-page link "last-page" on the last page; category 1 has 24 listings,
the others 20, and their last page leaves the link out.
Usage: python3 stubs/site.py [port]"""
import json, re, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

PAGE_SIZE = 12
CARS = ["Toyota Corolla", "Mazda 3", "Ford Ranger", "Honda Fit", "Nissan Leaf", "Suzuki Swift", "Hyundai Tucson"]
SELLERS = [(1, "Harbour City Motors", "09 555 0101", "Auckland"), (2, "Tom Walker", "", "Hamilton"),
           (3, "Southern Cars Ltd", "+64 3 555 0133", "Christchurch"), (4, "Aroha Ngata", "021 555 0144", "Rotorua"),
           (5, "Capital Autos", "04 555 0155", "Wellington"), (6, "Mei Chen", "", "Dunedin")]
ACCOUNTS = {"dealer": ("secret", 1)}


def seller(number):
    id, name, phone, city = SELLERS[(number - 1) % len(SELLERS)]
    return {"id": id, "name": name, "phone": phone, "has_phone": phone != "", "is_phone_visible": phone != "",
            "about": f"{name} from {city}", "anonymous": False, "is_banned": False, "is_business": "Ltd" in name or id % 2 == 1,
            "lang": "en", "locations": [city], "name_provided": True, "verification_status": "verified",
            "images": [{"url": f"/img/{id}.jpg"}], "showroom_address": {"city": city}}


LISTINGS = [(2001 + i, f"{2010 + i % 12} {CARS[i % len(CARS)]}", 1 + i % len(SELLERS)) for i in range(24)]


def listing_page(category, page):
    listings = LISTINGS if category == "1" else LISTINGS[:20]
    rows = listings[(page - 1) * PAGE_SIZE:page * PAGE_SIZE]
    last = page * PAGE_SIZE >= len(listings)
    cells = "".join(f'<div class="property-row standard-row {no}"><td class="advertisement-cell">{title}</td>'
                    f'<td>${8000 + no % 97 * 150}</td></div>' for no, title, _ in rows)
    link = "" if last and category else f'<a class="next-page{" last-page" if last else ""}" href="?page={page if last else page + 1}">Next</a>'
    return (f'<html><body><h1 class="listing-title">Cars for sale - page {page}</h1>'
            f'<table class="grid"><tbody>{cells}</tbody></table>{link}')


class Site(BaseHTTPRequestHandler):
    def log_message(self, *args):
        pass

    def send(self, status, body, kind="application/json", cookie=None):
        data = body.encode()
        self.send_response(status)
        self.send_header("Content-Type", kind + "; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        if cookie:
            self.send_header("Set-Cookie", cookie)
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urlparse(self.path)
        match = re.fullmatch(r"/api/(listings|users)/(\d+)(/seller)?", url.path)
        if match:
            number = int(match.group(2))
            if match.group(1) == "listings":
                number = next((s for no, _, s in LISTINGS if no == number), 0)
            found = 0 < number <= len(SELLERS)
            return self.send(200 if found else 404, json.dumps({"data": seller(number)} if found else {"error": "not found"}))
        returning = "visitor=" in self.headers.get("Cookie", "")
        page = int(parse_qs(url.query).get("page", ["1"])[0])
        html = listing_page(url.path.strip("/"), page) + f'<p id="visitor">{"returning" if returning else "new"}</p></body></html>'
        self.send(200, html, "text/html", None if returning else "visitor=1; Path=/")

    def do_POST(self):
        form = parse_qs(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode())
        user = form.get("username", [""])[0]
        account = ACCOUNTS.get(user)
        if urlparse(self.path).path != "/login" or not account or form.get("password", [""])[0] != account[0]:
            return self.send(401, json.dumps({"error": "wrong username or password"}))
        keep = "; Max-Age=2592000" if form.get("remember", ["0"])[0] == "1" else ""
        self.send(200, json.dumps({"data": seller(account[1])}), cookie=f"sid={user}; Path=/{keep}")


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8765), Site).serve_forever()
