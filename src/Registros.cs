/*
 * Persists the station catalog, client settings, login response, package list and FTP version text
 * as YAML, JSON and plain-text files in one working directory, with static caches in front of some
 * of them. Each station has its own catalog subdirectory. It holds a station YAML file and, while
 * the station has pending tasks, a task-script YAML file. Station paths go through DirEstacao,
 * which rejects names that resolve outside the catalog. Cached values load from disk on first
 * read, while setters and save methods write their file at once.
 */
using GerenciadorQUAVOTO.CasosDeUso;
using GerenciadorQUAVOTO.Comum.Filtram;
using GerenciadorQUAVOTO.Modelos;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Collections.Generic;
using System.IO;
using YamlDotNet.Core;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace GerenciadorQUAVOTO
{
    /// <summary>
    /// Static file-backed store for the station catalog, login session, package list and FTP
    /// version text, all kept under %PROGRAMDATA%\QUAVOTO. Cached fields are loaded lazily and are not
    /// synchronized between threads.
    /// </summary>
    public static class Registros
    {
        private static readonly string DIR_TRABALHO = Environment.GetEnvironmentVariable("PROGRAMDATA") + "\\QUAVOTO";
        internal static readonly string DIR_LOG = DIR_TRABALHO + "\\Log";
        private static readonly string DIR_CATALOGO = DIR_TRABALHO + "\\Catalogo";
        public const string ARQUIVO_ESTACAO = "quavoto-estacao.yaml";
        public const string ARQUIVO_TAREFAS = "quavoto-roteiro.yaml";
        internal static readonly string ARQUIVO_LOG = DIR_LOG + "\\cliente-quavoto.log";
        private static readonly string ARQUIVO_CONFIGURACOES = DIR_TRABALHO + "\\cliente-quavoto-config.yaml";
        private static readonly string ARQUIVO_AUTENTICACAO = DIR_TRABALHO + "\\autenticacao.json";
        public static readonly string ARQUIVO_PACOTES_MU = DIR_TRABALHO + "\\cliente-quavoto-pacotes-mu.yaml";
        private static readonly string ARQUIVO_VERSOES_FTP_CLIENTE = DIR_TRABALHO + "\\versoes-ftp-cliente.txt";
        /// <summary>
        /// Cached catalog; null or empty means the next ObterEstacoes call rereads the disk.
        /// </summary>
        private static List<Estacao> _estacoes = null;
        private static RespostaAutenticacaoIntranet _autenticacaoAtual = null;
        private static string _versoesFTPCliente = null;
        /// <summary>
        /// This flag and the next are set when the FTP text is rewritten or the package list is
        /// saved; nothing in this class clears them, so they stay true for the rest of the process.
        /// </summary>
        private static bool _versoesFtpAtualizado = false;
        private static bool _pacotesMUAtualizado = false;
        /// <summary>
        /// Filled by CarregaPacotesMU and SalvaPacotesMU.
        /// </summary>
        public static PacotesMU? pacotesMU = null;
        public const string URL_PACOTES_MU = "http://download.fornecedor.example/quavoto/pacotes_mu.yaml";
        public const int LIMITE_DE_VERSOES_DO_FTP = int.MaxValue;
        /// <summary>
        /// Station whose tasks Tarefa looks up; while it is null, Tarefa returns null.
        /// </summary>
        public static Estacao? estacaoSelecionada = null;

        /// <summary>
        /// The ! only silences nullability; a missing appSettings key still yields null.
        /// </summary>
        public static string UrlApiIntranetPublica => ConfigurationManager.AppSettings.Get("urlApiIntranet")!;
        public static string UrlApiIntranetMock => ConfigurationManager.AppSettings.Get("urlApiIntranetMock")!;
        private static string? _urlApiIntranet = null;

        /// <summary>
        /// The intranet API in use: the public one until SelecionarAPI sets another.
        /// </summary>
        public static string UrlApiIntranet
        {
            // Assigning null returns the property to the public URL from appSettings.
            get => _urlApiIntranet ?? UrlApiIntranetPublica;
            set => _urlApiIntranet = value;
        }

        public static string ObterUrlApiIntranet() => UrlApiIntranet;

        /// <summary>
        /// Reading this goes through the getter below, so it may read the authentication file.
        /// </summary>
        public static bool autenticadoNaIntranet => autenticacaoAtual is not null;
        public static RespostaAutenticacaoIntranet? autenticacaoAtual
        {
            get
            {
                // A null result is not remembered, so while no file exists every read checks the
                // disk again.
                if (_autenticacaoAtual == null)
                {
                    _autenticacaoAtual = AutenticacaoAtual();
                }
                return _autenticacaoAtual;
            }

            set
            {
                _autenticacaoAtual = value;
                // Keeps memory and disk in step: a response is written out for the next start, and
                // null deletes the file so a later read cannot bring the old login back.
                if (value != null)
                {
                    SalvaAutenticacao(value);
                }
                else
                {
                    if (File.Exists(ARQUIVO_AUTENTICACAO))
                        File.Delete(ARQUIVO_AUTENTICACAO);
                }
            }
        }

        public static List<Estacao>? ObterEstacoes(bool limparCache = false)
        {
            // An empty list counts as not loaded, so after ExcluiEstacoes or with an empty catalog
            // every call rescans the directories; limparCache forces a rescan.
            if ((_estacoes == null || _estacoes.Count == 0) || limparCache) _estacoes = CarregaEstacoes();
            return _estacoes;
        }

        public static string? versoesFTPCliente
        {
            get
            {
                if (_versoesFTPCliente == null)
                {
                    // With no file the field stays null and the file is checked again on the next
                    // read; reading never sets the updated flag.
                    if (File.Exists(ARQUIVO_VERSOES_FTP_CLIENTE))
                        _versoesFTPCliente = File.ReadAllText(ARQUIVO_VERSOES_FTP_CLIENTE);
                    return _versoesFTPCliente;
                }
                else return _versoesFTPCliente;
            }
            set
            {
                // Only a real change rewrites the file and then sets the updated flag. Assigning the
                // same text is a no-op.
                if (_versoesFTPCliente != value)
                {
                    // The directory must exist first, because WriteAllText does not create it.
                    InicializaDiretorioDeTrabalho();
                    File.WriteAllText(ARQUIVO_VERSOES_FTP_CLIENTE, value);
                    _versoesFtpAtualizado = true;
                    _versoesFTPCliente = value;
                }
            }
        }

        public static bool versoesFtpAtualizado => _versoesFtpAtualizado;
        public static bool pacotesMUAtualizado => _pacotesMUAtualizado;

        private static void InicializaDiretorioDeTrabalho()
        {
            if (!Directory.Exists(DIR_TRABALHO))
                Directory.CreateDirectory(DIR_TRABALHO);
        }

        private static void SalvaAutenticacao(RespostaAutenticacaoIntranet resposta)
        {
            InicializaDiretorioDeTrabalho();

            // Overwrites the whole file with the serialized response.
            File.WriteAllText(ARQUIVO_AUTENTICACAO, JsonConvert.SerializeObject(resposta));
        }
        private static RespostaAutenticacaoIntranet? AutenticacaoAtual()
        {
            if (File.Exists(ARQUIVO_AUTENTICACAO))
            {
                using StreamReader file = File.OpenText(ARQUIVO_AUTENTICACAO);
                JsonSerializer serializer = new();
                // Malformed JSON throws from here into the autenticacaoAtual getter, which does
                // not catch it.
                return (RespostaAutenticacaoIntranet?)serializer.Deserialize(file, typeof(RespostaAutenticacaoIntranet));
            }
            else
            {
                return null;
            }
        }

        public static TarefaQUAVOTO? Tarefa(string pacote)
        {
            if (estacaoSelecionada is not null) return estacaoSelecionada.Tarefa(pacote);
            return null;
        }

        public static string DirEstacao(string estacao)
        {
            // Both paths are normalized with GetFullPath so '..' segments are resolved before the
            // prefix test, and the trailing separator on the base stops a sibling folder such as
            // Catalogo2 from passing. Example: 'EST01' gives ...\QUAVOTO\Catalogo\EST01 and
            // passes, while '..\Log' gives ...\QUAVOTO\Log and throws.
            string baseCatalogo = Path.GetFullPath(DIR_CATALOGO).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string caminho = Path.GetFullPath(Path.Combine(DIR_CATALOGO, estacao));
            if (!caminho.StartsWith(baseCatalogo, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Nome de estação inválido: " + estacao, nameof(estacao));
            // The returned path is the plain concatenation, not the resolved path checked above.
            return DIR_CATALOGO + "\\" + estacao;
        }
        /// <summary>
        /// A station whose status is null throws NullReferenceException here rather than
        /// ArgumentException.
        /// </summary>
        public static string DirEstacao(Estacao estacao) => DirEstacao(estacao.status!.nome_da_estacao);

        public static bool SalvaEstacoes(List<Estacao> estacoes)
        {
            bool salvas = true;
            foreach (Estacao estacao in estacoes)
            {
                // &= does not short-circuit, so every station is attempted even after one fails;
                // the result is true only if all succeeded, and an empty list returns true.
                salvas &= SalvaEstacao(estacao);
            }
            return salvas;
        }

        public static List<Estacao> CarregaEstacoes()
        {
            // Creating the catalog first keeps GetDirectories from throwing on first use;
            // subfolders without a loadable station file are skipped.
            Directory.CreateDirectory(DIR_CATALOGO);
            List<Estacao> retorno = new();
            string[] dirs = Directory.GetDirectories(DIR_CATALOGO, "*", SearchOption.TopDirectoryOnly);
            foreach (var dir in dirs)
            {
                Estacao? estacao = CarregaEstacao(dir);
                if (estacao != null)
                {
                    retorno.Add(estacao);
                }
            }

            return retorno;
        }
        public static void ExcluiEstacoes()
        {
            // Clears the cached list in place without touching disk; any holder of the same list
            // sees it empty, and the next ObterEstacoes reloads from the catalog.
            if (_estacoes != null)
            {
                _estacoes.Clear();
            }
        }

        public static Estacao? CarregaEstacao(string nome)
        {
            string arquivo;
            string nome_da_estacao = nome;
            // Accepts either a full directory path, as CarregaEstacoes passes, or a bare station
            // name; any argument containing the catalog path is taken as a directory, and its last
            // segment names the station in the log.
            if (nome.Contains(DIR_CATALOGO))
            {
                arquivo = nome + "\\" + ARQUIVO_ESTACAO;
                nome_da_estacao = new DirectoryInfo(nome).Name;
            }
            else
            {
                arquivo = $"{DIR_CATALOGO}\\{nome}\\{ARQUIVO_ESTACAO}";
            }
            // A missing file and a file that fails to parse both return null; only the second is
            // logged.
            if (File.Exists(arquivo))
            {
                try
                {
                    YamlDotNet.Serialization.IDeserializer deserializer = new DeserializerBuilder().Build();
                    string yamlText = File.ReadAllText(arquivo);
                    return deserializer.Deserialize<Estacao>(yamlText);
                }
                catch (Exception e)
                {
                    GravarLog.LogToFile("QUAVOTO: Não foi possível carregar as configurações da estação " + nome_da_estacao + ". " + ObterStackTraceCompleta.Obter(e));
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public static bool SalvaEstacao(Estacao estacao)
        {
            // Serialization runs outside the try, so its exceptions reach the caller, while path
            // validation and write failures return false.
            ISerializer serializer = new SerializerBuilder().Build();
            string yaml = serializer.Serialize(estacao);
            try
            {
                // CreateDirectory also returns an existing directory, so this both ensures and
                // locates the station folder.
                File.WriteAllText(Directory.CreateDirectory(DirEstacao(estacao)).FullName + "\\" + ARQUIVO_ESTACAO, yaml);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool ExcluiEstacao(Estacao estacao)
        {
            string local;
            // An invalid name, a missing folder and a failed delete all return false; only an
            // actual deletion returns true.
            try
            {
                local = DirEstacao(estacao);
            }
            catch (ArgumentException)
            {
                return false;
            }
            if (Directory.Exists(local))
            {
                try
                {
                    // Recursive, so the station file, task script and anything else in the folder
                    // go with it.
                    Directory.Delete(local, true);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }

        public static void SalvaRoteiroDeTarefas(Estacao estacao)
        {
            // ArquivoRoteiro throws ArgumentException for a name that resolves outside the
            // catalog.
            string arquivo = ArquivoRoteiro(estacao.ObterNome());
            if (File.Exists(arquivo))
            {
                // The old script is removed first, so a station with no pending tasks ends with no
                // script file rather than an empty one.
                File.Delete(arquivo);
            }

            RoteiroDeTarefas roteiro = new(estacao.ObterNome(), estacao.enderecoIP);
            List<TarefaQUAVOTO> pendentes = estacao.ObterListaDeTarefasPendentes();
            if (pendentes.Count > 0)
            {
                foreach (TarefaQUAVOTO tarefa in pendentes)
                {
                    // Each pending task is copied into a TarefaConfigurada; the ! operators assume
                    // all five fields are set.
                    roteiro.tarefas.Add(new TarefaConfigurada(tarefa.Pacote!, tarefa.Localizacao!, tarefa.Subdiretorio!, tarefa.Acao!, tarefa.NovaVersao!));
                }

                ISerializer serializer = new SerializerBuilder().Build();
                string yaml = serializer.Serialize(roteiro);
                File.WriteAllText(arquivo, yaml);
            }
        }

        public static string ArquivoRoteiro(string NomeDaEstacao) => $"{DirEstacao(NomeDaEstacao)}\\{ARQUIVO_TAREFAS}";

        /// <summary>
        /// Station groups and version filters; an empty set while the file does not exist.
        /// </summary>
        public static ConfiguracoesCliente CarregaConfiguracoes()
        {
            if (!File.Exists(ARQUIVO_CONFIGURACOES))
                return new ConfiguracoesCliente();
            // A null deserialization result also falls back to an empty set.
            return new DeserializerBuilder().Build().Deserialize<ConfiguracoesCliente>(File.ReadAllText(ARQUIVO_CONFIGURACOES)) ?? new ConfiguracoesCliente();
        }

        public static void SalvaConfiguracoes(ConfiguracoesCliente configuracoes)
        {
            InicializaDiretorioDeTrabalho();
            File.WriteAllText(ARQUIVO_CONFIGURACOES, new SerializerBuilder().Build().Serialize(configuracoes));
        }

        public static void CarregaPacotesMU()
        {
            IDeserializer deserializador = new DeserializerBuilder().Build();
            // This loader does not check that the file exists, so a missing file throws from
            // ReadAllText.
            string yamlTexto = File.ReadAllText(ARQUIVO_PACOTES_MU);
            pacotesMU = deserializador.Deserialize<PacotesMU>(yamlTexto);
        }

        public static void SalvaPacotesMU(PacotesMU pacotes)
        {
            // The field takes the new list before writing, and the updated flag is set even if the
            // write below then throws.
            if (pacotes != pacotesMU)
            {
                pacotesMU = pacotes;
            }
            _pacotesMUAtualizado = true;
            InicializaDiretorioDeTrabalho();

            ISerializer serializer = new SerializerBuilder().Build();
            string yaml = serializer.Serialize(pacotes);
            File.WriteAllText(ARQUIVO_PACOTES_MU, yaml);
        }
    }
}
