#!/usr/bin/env python3
"""Stand-in for the company intranet API: sign-in, current user, release notes and module versions.

Sign-in is a plain stand-in: the users, the release notes and the module versions come from a JSON
data file, and every login issues a fresh token, kept in memory. Standard library only.

    python3 stubs/intranet.py stubs/intranet_exemplo.json [--porta 8085]

It listens on 127.0.0.1 only (App.config's urlApiIntranetMock is http://127.0.0.1:8085).
"""
import argparse, base64, json, secrets
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit


class Manipulador(BaseHTTPRequestHandler):
    dados = None
    sessoes = {}

    def responde(self, codigo, corpo, tipo="application/json; charset=utf-8"):
        if not isinstance(corpo, bytes):
            corpo = (json.dumps(corpo) if tipo.startswith("application/json") else corpo).encode()
        self.send_response(codigo)
        self.send_header("Content-Type", tipo)
        self.send_header("Content-Length", str(len(corpo)))
        self.end_headers()
        self.wfile.write(corpo)

    def usuario_da_sessao(self):
        return self.sessoes.get(self.headers.get("Authorization", ""))

    def do_POST(self):
        tamanho = int(self.headers.get("Content-Length") or 0)
        corpo = json.loads(self.rfile.read(tamanho) or b"{}")
        tipo = {"/api/usuarios/login": "intranet", "/api/usuarios/loginextranet": "extranet"}.get(urlsplit(self.path).path.lower())
        if tipo is None:
            return self.responde(404, {"mensagem": "Recurso inexistente"})
        usuario = next((u for u in self.dados["usuarios"] if u["tipo"] == tipo and u["login"] == corpo.get("usuario")
                        and u["senha"] == corpo.get("senha")), None)
        if usuario is None:
            return self.responde(400, {"mensagem": "Usuário ou senha inválidos"})
        token = secrets.token_hex(16)
        self.sessoes[token] = usuario
        resposta = {"token": token}
        if tipo == "extranet":
            resposta["oidCliente"] = usuario["oidCliente"]
        self.responde(200, resposta)

    def do_GET(self):
        url = urlsplit(self.path)
        caminho, consulta = url.path.lower(), {k: v[0] for k, v in parse_qs(url.query).items()}
        if caminho == "/api/quavoto/obternotasdaversao":
            notas = self.dados["notas"].get(consulta.get("pacote", ""), {}).get(consulta.get("versao", ""))
            if notas is None:
                return self.responde(404, "", "text/plain; charset=utf-8")
            return self.responde(200, base64.b64encode(notas.encode()).decode(), "text/plain; charset=utf-8")
        usuario = self.usuario_da_sessao()
        if usuario is None:
            return self.responde(401, {"mensagem": "Sessão inválida"})
        if caminho == "/api/usuarios/obterdadosusuarioatual":
            return self.responde(200, {"oid": usuario["oid"], "login": usuario["login"], "nome": usuario["nome"]})
        if caminho == "/api/quavoto/obterversoesdosmodulos":
            versoes = self.dados["versoes_dos_modulos"].get(consulta.get("oidCliente", ""), [])
            return self.responde(200, "\r\n".join(versoes), "text/plain; charset=utf-8")
        self.responde(404, {"mensagem": "Recurso inexistente"})

    def log_message(self, *args):
        pass


def main():
    parser = argparse.ArgumentParser(description="Stand-in for the company intranet API")
    parser.add_argument("dados", help="JSON file with usuarios, notas and versoes_dos_modulos")
    parser.add_argument("--porta", type=int, default=8085)
    args = parser.parse_args()
    with open(args.dados, encoding="utf-8") as arquivo:
        Manipulador.dados = json.load(arquivo)
    ThreadingHTTPServer(("127.0.0.1", args.porta), Manipulador).serve_forever()


if __name__ == "__main__":
    main()
