#!/usr/bin/env python3
"""Stand-in for the QUAVOTO station service of one workstation (http://<ip>:9986/quavoto).

It answers GET /quavoto/status, /execucao and /log, and POST /quavoto/localizacao, /subdiretorio,
/versao, /desinstalar, /cancelar, /matar, /forcar_atualizacao_srvcusto, /forcar_atualizacao_enterprise
and /filtros, keeping its own state: the install tree read from a data file (a
StatusDaEstacaoCompleto in JSON), the chosen root and subfolder, the running task and its log.
Standard library only.

    python3 stubs/estacao_quavoto.py 127.0.0.2 stubs/estacao_exemplo.json [--duracao 2] [--nome NOME]

It listens on the given loopback address only; --duracao is the length of a task in seconds.
"""
import argparse, datetime, json, threading, time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

NAO_INICIADO, PRONTO, CORRENDO, CONCLUIDO, CONCLUIDO_COM_ERROS, CANCELAMENTO_SOLICITADO, CANCELADO, MORTO = range(-1, 7)


class Estacao:
    def __init__(self, status, duracao):
        self.status = status
        self.duracao = duracao
        self.execucao = PRONTO
        self.log = []
        self.raiz = None
        self.subdiretorio = ""
        self.filtros = []
        self.trava = threading.Lock()

    def escreve(self, linha):
        self.log.append(f"{datetime.datetime.now():%H:%M:%S} {linha}")

    def localizacao(self, nome):
        return next((l for l in self.status["instalacoes"] if l["raiz"]["nome"] == nome), None)

    def pasta(self):
        """The folder chosen: the root itself or one of its subfolders."""
        local = self.localizacao(self.raiz)
        if self.subdiretorio == "":
            return local["raiz"]
        return next(p for p in local["subdiretorios"] if p["nome"] == self.subdiretorio)

    def ocupada(self):
        return self.execucao in (CORRENDO, CANCELAMENTO_SOLICITADO)

    def permitida(self, pacote, versao):
        filtros = [f for f in self.filtros if f.get("pacote") == pacote]
        return not filtros or any(versao in f.get("versoes", []) for f in filtros)

    def inicia(self, descricao, aplicar):
        self.execucao = CORRENDO
        self.escreve(f"Iniciando: {descricao}")
        threading.Thread(target=self.executa, args=(descricao, aplicar), daemon=True).start()

    def executa(self, descricao, aplicar):
        fim = time.monotonic() + self.duracao
        while time.monotonic() < fim:
            time.sleep(0.05)
            with self.trava:
                if self.execucao == MORTO:
                    self.escreve(f"Tarefa morta: {descricao}")
                    return
                if self.execucao == CANCELAMENTO_SOLICITADO:
                    self.execucao = CANCELADO
                    self.escreve(f"Tarefa cancelada: {descricao}")
                    return
        with self.trava:
            if self.execucao != CORRENDO:
                return
            aplicar()
            self.execucao = CONCLUIDO
            self.status["ultima_operacao_bem_sucedida"] = True
            self.status["data_ultima_operacao"] = datetime.datetime.now().isoformat(timespec="seconds")
            self.escreve(f"Concluído: {descricao}")

    def comando(self, caminho, corpo):
        """Runs a POST; returns (sucesso, mensagem)."""
        if caminho == "/localizacao":
            if self.localizacao(corpo.get("localizacao")) is None:
                return False, "Raiz inexistente"
            self.raiz, self.subdiretorio = corpo["localizacao"], ""
            return True, None
        if caminho == "/subdiretorio":
            sub = corpo.get("subdiretorio") or ""
            local = self.localizacao(self.raiz)
            if local is None or (sub != "" and all(p["nome"] != sub for p in local["subdiretorios"])):
                return False, "Subdiretório inexistente"
            self.subdiretorio = sub
            return True, None
        if caminho == "/cancelar":
            if self.execucao != CORRENDO:
                return False, "Nenhuma tarefa em execução"
            self.execucao = CANCELAMENTO_SOLICITADO
            return True, None
        if caminho == "/matar":
            self.execucao = MORTO
            return True, None
        if caminho in ("/forcar_atualizacao_srvcusto", "/forcar_atualizacao_enterprise"):
            self.status["forcar_atualizacao_" + caminho.rsplit("_", 1)[1]] = bool(corpo.get("valor"))
            return True, None
        if caminho == "/filtros":
            self.filtros = corpo or []
            self.status["usando_filtros_de_pacotes"] = len(self.filtros) > 0
            return True, None
        if caminho not in ("/versao", "/desinstalar"):
            return False, "Comando desconhecido"
        if self.raiz is None:
            return False, "Nenhuma raiz escolhida"
        if self.ocupada():
            return False, "Outra tarefa em execução"
        pasta, pacote = self.pasta(), corpo.get("pacote")
        sistema = next((s for s in pasta["sistemas"] if s["sistema"] == pacote), None)
        if caminho == "/desinstalar":
            if sistema is None:
                return False, "Pacote não instalado"
            self.inicia(f"desinstalar {pacote}", lambda: pasta["sistemas"].remove(sistema))
            return True, None
        versao = corpo.get("versao")
        if not versao or not self.permitida(pacote, versao):
            return False, "Versão não permitida pelos filtros"

        def instalar():
            atual = next((s for s in pasta["sistemas"] if s["sistema"] == pacote), None)
            if atual is None:
                pasta["sistemas"].append({"sistema": pacote, "versao": versao})
            else:
                atual["versao"] = versao
        self.inicia(f"instalar {pacote} {versao}", instalar)
        return True, None


class Manipulador(BaseHTTPRequestHandler):
    estacao = None

    def responde(self, codigo, dados):
        corpo = json.dumps(dados).encode()
        self.send_response(codigo)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(corpo)))
        self.end_headers()
        self.wfile.write(corpo)

    def padrao(self, sucesso, mensagem=None):
        return {"status_de_execucao": self.estacao.execucao, "sucesso": sucesso, "mensagem": mensagem}

    def do_GET(self):
        e = self.estacao
        with e.trava:
            if self.path == "/quavoto/status":
                self.responde(200, e.status)
            elif self.path == "/quavoto/execucao":
                self.responde(200, self.padrao(True))
            elif self.path == "/quavoto/log":
                linhas, e.log = e.log, []
                self.responde(200, {"log": linhas})
            else:
                self.responde(404, self.padrao(False, "Recurso inexistente"))

    def corpo(self):
        """The request body, sent with Content-Length or in chunks (System.Net.Http.Json sends chunks)."""
        if self.headers.get("Transfer-Encoding", "").lower() != "chunked":
            return self.rfile.read(int(self.headers.get("Content-Length") or 0))
        partes = []
        while True:
            tamanho = int(self.rfile.readline().split(b";")[0], 16)
            partes.append(self.rfile.read(tamanho))
            self.rfile.readline()
            if tamanho == 0:
                return b"".join(partes)

    def do_POST(self):
        texto = self.corpo().decode()
        corpo = json.loads(texto) if texto.strip() else None
        caminho = self.path[len("/quavoto"):] if self.path.startswith("/quavoto/") else ""
        with self.estacao.trava:
            sucesso, mensagem = self.estacao.comando(caminho, corpo if corpo is not None else {})
            self.responde(200, self.padrao(sucesso, mensagem))

    def log_message(self, *args):
        pass


def main():
    parser = argparse.ArgumentParser(description="Stand-in for a QUAVOTO station service")
    parser.add_argument("endereco", help="loopback address to listen on, e.g. 127.0.0.2")
    parser.add_argument("dados", help="JSON file with the station's initial StatusDaEstacaoCompleto")
    parser.add_argument("--duracao", type=float, default=2.0, help="seconds a task runs")
    parser.add_argument("--nome", help="station name, in place of the data file's")
    args = parser.parse_args()
    if not args.endereco.startswith("127."):
        parser.error("only loopback addresses (127.0.0.0/8)")
    with open(args.dados, encoding="utf-8") as arquivo:
        status = json.load(arquivo)
    if args.nome:
        status["nome_da_estacao"] = args.nome
    status["enderecos_ipv4"] = status["endereco_preferencial_ipv4"] = args.endereco
    Manipulador.estacao = Estacao(status, args.duracao)
    ThreadingHTTPServer((args.endereco, 9986), Manipulador).serve_forever()


if __name__ == "__main__":
    main()
