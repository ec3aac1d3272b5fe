/*
 * Supplies the full set of CSV readers used to import a model, each tied to one or more expected
 * files and their header lines. Readers live in four category lists plus a single catchment reader
 * and a single section reader, and every reader receives the same report and normalization
 * services. GetAllReaders registers the built-in readers on its first call, then returns
 * catchment, section, node, link, equipment and branch readers in that order, each category in
 * registration order. RegisterReader can be called before or after that first call; a
 * pre-registered type matching a built-in one makes the built-in registration throw.
 */
namespace FendaVia.Influx.Hydra.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FendaVia.Em2s;
    using FendaVia.Influx.Hydra.Project;

    public class HydraCsvReaderProviderMagesV1 : IHydraCsvReaderProviderMagesV1
    {
        /// <summary>
        /// Category lists that GetAllReaders concatenates; items keep the order in which
        /// RegisterReader added them, and nothing here removes an entry.
        /// </summary>
        private readonly IList<HydraObjectCsvReaderMagesV1> nodeReaders;
        private readonly IList<HydraObjectCsvReaderMagesV1> linkReaders;
        private readonly IList<HydraObjectCsvReaderMagesV1> equipmentReaders;
        private readonly IList<HydraObjectCsvReaderMagesV1> branchReaders;
        /// <summary>
        /// Both services are handed to every reader this provider creates, so all readers report
        /// into and normalize through the same instances.
        /// </summary>
        private readonly IHydraImportReportService reportingService;
        private readonly IHydraNormalizationService normalizationService;

        /// <summary>
        /// Set only after every built-in reader has registered without error; if a built-in
        /// registration throws, it stays false and the next GetAllReaders call runs the
        /// registration again, where readers already added can now count as duplicates and throw.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Kept outside the category lists and placed first in GetAllReaders output, catchment
        /// before section; both are assigned only by the default registration.
        /// </summary>
        private HydraSectionCsvReaderMagesV1 sectionReader;
        private HydraCatchmentCsvReaderMagesV1 catchmentReader;

        public HydraCsvReaderProviderMagesV1(
            IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
        {
            // The services are checked once here because every reader built later receives these
            // same instances.
            ValidationHelper.IsNotNull(reportingService);
            ValidationHelper.IsNotNull(normalizationService);
            this.reportingService = reportingService;
            this.normalizationService = normalizationService;

            this.nodeReaders = new List<HydraObjectCsvReaderMagesV1>();
            this.linkReaders = new List<HydraObjectCsvReaderMagesV1>();
            this.equipmentReaders = new List<HydraObjectCsvReaderMagesV1>();
            this.branchReaders = new List<HydraObjectCsvReaderMagesV1>();
        }

        /// <summary>
        /// Creates and stores one reader of type T in the list chosen by type. T needs a public
        /// constructor accepting the header list and the two services in that order; otherwise
        /// Activator.CreateInstance fails at run time with a MissingMethodException.
        /// </summary>
        public void RegisterReader<T>(HydraReaderTypeMagesV1 type, IList<FileHeaderMagesV1> fileHeaders) where T : HydraObjectCsvReaderMagesV1
        {
            ValidationHelper.IsNotNull(fileHeaders);
            // An empty header list is refused before any reader is created, leaving the category
            // lists untouched.
            if (fileHeaders.Count == 0)
            {
                throw new InvalidOperationException("At least one file header must be provided.");
            }

            Type readerType = typeof(T);

            // The enum value picks the list; any value outside the four categories throws instead
            // of being stored, so catchment and section readers cannot be registered through this
            // method.
            IList<HydraObjectCsvReaderMagesV1> targetReaders = null;
            if (type == HydraReaderTypeMagesV1.Node)
            {
                targetReaders = this.nodeReaders;
            }
            else if (type == HydraReaderTypeMagesV1.Link)
            {
                targetReaders = this.linkReaders;
            }
            else if (type == HydraReaderTypeMagesV1.Equipment)
            {
                targetReaders = this.equipmentReaders;
            }
            else if (type == HydraReaderTypeMagesV1.Branch)
            {
                targetReaders = this.branchReaders;
            }
            else
            {
                throw new NotSupportedException($"Unknown reader type {type}");
            }

            // The check uses "is T", so an instance of a type derived from T in the same list also
            // counts as a duplicate; the same type may still be registered once in each of several
            // categories.
            if (targetReaders.Any(x => x is T))
            {
                throw new InvalidOperationException($"Reader {readerType} already registered");
            }

            // The new reader receives the caller's header list together with the provider's two
            // services.
            targetReaders.Add((HydraObjectCsvReaderMagesV1)Activator.CreateInstance(
                readerType,
                fileHeaders,
                this.reportingService,
                this.normalizationService));
        }

        /// <summary>
        /// Returns a new list on every call, but the reader objects inside are the same instances
        /// each time.
        /// </summary>
        public IList<HydraObjectCsvReaderMagesV1> GetAllReaders()
        {
            // Only the first call registers the built-ins; readers registered later through
            // RegisterReader still show up in later results because the category lists are read
            // afresh on each call.
            if (!this.isInitialized)
            {
                this.RegisterDefaultReader();
            }

            if (this.catchmentReader == null)
            {
                throw new NotImplementedException("Catchment reader has not been registred");
            }

            if (this.sectionReader == null)
            {
                throw new NotImplementedException("Section reader has not been registred");
            }

            // Order matters to a consumer that runs readers in sequence: the injectable-node and
            // alias readers search import.Nodes, and both sit after the HYDRA_NOD reader in the
            // node list.
            var readers = new List<HydraObjectCsvReaderMagesV1>
            {
                this.catchmentReader,
                this.sectionReader,
            };

            readers.AddRange(this.nodeReaders);
            readers.AddRange(this.linkReaders);
            readers.AddRange(this.equipmentReaders);
            readers.AddRange(this.branchReaders);

            return readers;
        }

        /// <summary>
        /// Catchment and section readers are assigned directly; every other default goes through
        /// RegisterReader and its duplicate check. The flag is set last, after all six steps
        /// finish.
        /// </summary>
        private void RegisterDefaultReader()
        {
            this.RegisterCatchmentReader();
            this.RegisterSectionReader();
            this.RegisterNodesDefaultReaders();
            this.RegisterLinksDefaultReaders();
            this.RegisterEquipmentsDefaultReaders();
            this.RegisterBranchDefaultReaders();

            this.isInitialized = true;
        }

        /// <summary>
        /// Each branch reader handles one file; the marker reader is registered first, so it
        /// precedes the branch reader in the branch list.
        /// </summary>
        private void RegisterBranchDefaultReaders()
        {
            this.RegisterReader<HydraBranchMarkerCsvReaderMagesV1>(
                HydraReaderTypeMagesV1.Branch,
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_MRKB.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;ROUTAGE;DISCRETISATION;DEBIT_MIN;DEBIT_INI;COMMENTAIRE"),
                    });

            this.RegisterReader<HydraBranchCsvReaderMagesV1>(
                HydraReaderTypeMagesV1.Branch,
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_BRN.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;ID_BIEF;NB;INDEX;NOM_NOEUD;PKM;OUVRAGE;TYPE;COMMENTAIRE"),
                    });
        }

        /// <summary>
        /// Built directly rather than through RegisterReader, so a repeat call replaces the
        /// previous catchment reader instead of throwing.
        /// </summary>
        private void RegisterCatchmentReader()
        {
            this.catchmentReader = new HydraCatchmentCsvReaderMagesV1(
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_BV.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;LAMBERTX_AMONT;LAMBERTY_AMONT;SURFACE;CHEMINEMENT;PENTE;IMPERMEABILISATION;COMMENTAIRE"),
                    },
                this.reportingService,
                this.normalizationService);
        }

        /// <summary>
        /// Like the catchment reader, a repeat call swaps in a new section reader with no duplicate
        /// check.
        /// </summary>
        private void RegisterSectionReader()
        {
            this.sectionReader = new HydraSectionCsvReaderMagesV1(
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_SECT.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NB;NO_ORDRE;MIROIR;RADIER;COMMENTAIRE"),
                    },
                this.reportingService,
                this.normalizationService);
        }

        /// <summary>
        /// HYDRA_NOD goes first in the node list, ahead of the injectable-node reader, which
        /// accepts four files; HYDRA_HY and HYDRA_CLQT declare identical header text, so only their
        /// file names differ.
        /// </summary>
        private void RegisterNodesDefaultReaders()
        {
            this.RegisterReader<HydraNodeCsvReaderMagesV1>(
                HydraReaderTypeMagesV1.Node,
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_NOD.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;LAMBERTX;LAMBERTY;TERRAIN;SECTION;Z0;COMMENTAIRE"),
                    });

            this.RegisterReader<HydraInjectableNodeCsvReaderMagesV1>(
                HydraReaderTypeMagesV1.Node,
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_HY.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;SURFACE_MIROIR;FILE_EXT;MODE_APPORT;DEBIT_TPS_SEC;SECTEUR_APPORT;COEFF_MULT;TEMPS_TRANSFERT;CRB_ADIM;NB;INDEX;TEMPS;DEBIT;COMMENTAIRE"),
                        new FileHeaderMagesV1(
                            "HYDRA_RACC.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;MODE_TRAIT;NB;INDEX;DEBIT;COTE;COMMENTAIRE"),
                        new FileHeaderMagesV1(
                            "HYDRA_CLZT.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;OUV_CLZT_EXTRAPOL;NB;INDEX;TEMPS;COTE;COMMENTAIRE"),
                        new FileHeaderMagesV1(
                            "HYDRA_CLQT.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;SURFACE_MIROIR;FILE_EXT;MODE_APPORT;DEBIT_TPS_SEC;SECTEUR_APPORT;COEFF_MULT;TEMPS_TRANSFERT;CRB_ADIM;NB;INDEX;TEMPS;DEBIT;COMMENTAIRE"),
                    });

            // The alias reader comes last among node readers, after the node and injectable-node
            // readers.
            this.RegisterReader<HydraNodeAliasCsvReaderMagesV1>(
                HydraReaderTypeMagesV1.Node,
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_MRKP.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;COMMENTAIRE"),
                    });
        }

        /// <summary>
        /// One reader type can cover several files: each FileHeaderMagesV1 entry pairs a file name
        /// with the header line expected in it. HYDRA_PF and HYDRA_PO declare identical headers.
        /// </summary>
        private void RegisterLinksDefaultReaders()
        {
            this.RegisterReader<HydraCircularPipeCsvReaderMagesV1>(
                HydraReaderTypeMagesV1.Link,
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_CI.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;NOEUD_AVAL;RADIER_AMONT;RADIER_AVAL;LONGUEUR;COEFF_K;DIAMETRE;TYPE_COLLECTEUR;BIEF;COMMENTAIRE"),
                        new FileHeaderMagesV1(
                            "HYDRA_OV.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;NOEUD_AVAL;RADIER_AMONT;RADIER_AVAL;LONGUEUR;COEFF_K;HMAX;DIAMETRE_P;DIAMETRE_G;TYPE_COLLECTEUR;BIEF;COMMENTAIRE"),
                    });

            this.RegisterReader<HydraParametricPipeCsvReaderMagesV1>(
                HydraReaderTypeMagesV1.Link,
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_PF.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;NOEUD_AVAL;RADIER_AMONT;RADIER_AVAL;LONGUEUR;COEFF_K;ENSABLEMENT;SECTION;TYPE_COLLECTEUR;BIEF;COMMENTAIRE"),
                        new FileHeaderMagesV1(
                            "HYDRA_PO.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;NOEUD_AVAL;RADIER_AMONT;RADIER_AVAL;LONGUEUR;COEFF_K;ENSABLEMENT;SECTION;TYPE_COLLECTEUR;BIEF;COMMENTAIRE"),
                    });

            this.RegisterReader<HydraPipeWithoutPressureCsvReaderMagesV1>(
                HydraReaderTypeMagesV1.Link,
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_QMK.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;NOEUD_AVAL;COEFF_PERTE;SECTION;COMMENTAIRE"),
                        new FileHeaderMagesV1(
                            "HYDRA_QMTR.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;NOEUD_AVAL;COMMENTAIRE"),
                    });
        }

        /// <summary>
        /// Equipment readers enter the equipment list in the order below, which is the order
        /// GetAllReaders returns them in; for example, the DE weir reader follows the generic weir
        /// reader.
        /// </summary>
        private void RegisterEquipmentsDefaultReaders()
        {
            this.RegisterReader<HydraPumpCsvReaderMagesV1>(
                HydraReaderTypeMagesV1.Equipment,
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_QD.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;NOEUD_AVAL;DEBIT_MAX_INI;NB;INDEX;COTE;DEBIT_INI;COMMENTAIRE"),
                    });

            this.RegisterReader<HydraPumpGroupCsvReaderMagesV1>(
                HydraReaderTypeMagesV1.Equipment,
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_QMP.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;NOEUD_AVAL;NB;INDEX_PMP;DEMARRAGE;ARRET;NB;INDEX_TAB;CHARGE;DEBIT;COMMENTAIRE"),
                    });

            this.RegisterReader<HydraStorageTankCsvReaderMagesV1>(
                HydraReaderTypeMagesV1.Equipment,
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_CLBO.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;NB;INDEX;COTE;SURFACE;COMMENTAIRE"),
                    });

            this.RegisterReader<HydraWeirCsvReaderMagesV1>(
                HydraReaderTypeMagesV1.Equipment,
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_QMS.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;NOEUD_AVAL;RADIER;LARGEUR;COEFF_SEUIL;COTE_SEUIL;COMMENTAIRE"),
                        new FileHeaderMagesV1(
                            "HYDRA_DL.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;COTE_SEUIL;LARGEUR;COEFF_SEUIL;COMMENTAIRE"),
                        new FileHeaderMagesV1(
                            "HYDRA_CLAV.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;LAMBERTX_AMONT;LAMBERTY_AMONT;COMMENTAIRE"),
                    });

            this.RegisterReader<HydraDEWeirCsvReaderMagesV1>(
                HydraReaderTypeMagesV1.Equipment,
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_DE.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;COTE_BASSE;COTE_REGUL;LARGEUR;COEFF_SEUIL;COMMENTAIRE;NUM_MODE_REGUL"),
                    });

            this.RegisterReader<HydraValveCsvReaderMagesV1>(
                HydraReaderTypeMagesV1.Equipment,
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_QMV.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;NOEUD_AVAL;RADIER;VOUTE;LARGEUR;COEFF_DENOYE;COEFF_NOYE;OUV_VANNE_FONCT;OUV_VANNE_ACTION;COTE_SEUIL;COMMENTAIRE"),
                        new FileHeaderMagesV1(
                            "HYDRA_VA.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;RADIER;VOUTE;SECTION;COEFF_DENOYE;COEFF_NOYE;COMMENTAIRE;OUV_VANNE_ACTION"),
                    });

            this.RegisterReader<HydraRGValveCsvReaderMagesV1>(
                HydraReaderTypeMagesV1.Equipment,
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_RG.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;NOEUD_AVAL;RADIER;VOUTE;LARGEUR;COEFF_MU_DENOYE;COEFF_MU_NOYE;OUV_VANNE_ACTION;VITESSE;PAS_DE_TEMPS;NUM_MODE_REGUL;Z_VANNE;NOEUD_CTRL;COTE_CRITIQUE;Z_VOUTE_STOP;Z_RADIER_STOP;PROPORTIONNEL;INTEGRAL;DERIVE;NB;INDEX;TEMPS;COTE;NB;INDEX;TEMPS;DEBIT;COMMENTAIRE"),
                    });

            this.RegisterReader<HydraRgbValveCsvReaderMagesV1>(
                HydraReaderTypeMagesV1.Equipment,
                new List<FileHeaderMagesV1>
                    {
                        new FileHeaderMagesV1(
                            "HYDRA_RGB.csv",
                            "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;RADIER;LARGEUR;OUV_MAXI;COEFF_MU;VITESSE;MODE_REGUL;PT_CONS;COTE_CRITIQUE;PROPORTIONNEL;INTEGRAL;DERIVE;PAS_DE_TEMPS;NB;INDEX;TEMPS;CONSIGNE;COMMENTAIRE;OUV_VANNE_ACTION;NUM_MODE_REGUL"),
                    });
        }
    }
}
