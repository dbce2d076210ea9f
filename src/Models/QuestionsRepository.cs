/*
 * Holds a fixed quiz of four Greek multiple-choice questions, built in memory when the repository
 * is constructed. The constructor creates the collection, and GenerateData then adds each question
 * paired with the answer array from the matching FillAns method, so list order is question order.
 * Only question text and answer options are passed to QuestionsModel; nothing here marks a correct
 * answer.
 */
using System.Collections.ObjectModel;


namespace IxvoVel.Models
{
    public class QuestionsRepository
    {
        /// <summary>
        /// Backing field shared by the property and GenerateData; it is non-null after construction
        /// unless the setter assigns null.
        /// </summary>
        ObservableCollection<QuestionsModel> questionsModel;
        public ObservableCollection<QuestionsModel> QuestionsCollection
        {
            get { return questionsModel; }
            // Assigning replaces the collection, and this class raises no change notification, so
            // views bound to the old instance keep showing it.
            set { questionsModel = value; }
        }
        public QuestionsRepository()
        {
            questionsModel = new ObservableCollection<QuestionsModel>();
            // Must run after the collection is created, because GenerateData adds to
            // questionsModel directly.
            GenerateData();
        }
        /// <summary>
        /// Appends rather than resets, so a second call would leave eight items.
        /// </summary>
        void GenerateData()
        {
            // Index 0 pairs with FillAns1, so keep each FillAnsN beside its question when
            // reordering.
            questionsModel.Add(new QuestionsModel("Ως μέρος της προετοιμασίας μου για την πώληση, είναι σημαντικό να γνωρίζω τις διαδικασίες πωλήσεων της εταιρείας. Ποια από τις παρακάτω προτάσεις περιγράφει καλύτερα το τι περιλαμβάνουν οι διαδικασίες πώλησης της Zenitho Stores;", 
                FillAns1()));
            questionsModel.Add(new QuestionsModel("Προκειμένου να είμαι σωστά προετοιμασμένος για να εξυπηρετήσω τους πελάτες μου και να πετύχω τους στόχους των πωλήσεών μου, χρειάζεται να είμαι σίγουρος ότι διαθέτω τις γνώσεις για:", 
                FillAns2()));
            questionsModel.Add(new QuestionsModel("Για ποιους λόγους χρειάζεται να κάνουμε σωστή προετοιμασία για την πώληση; Επιλέξτε την πιο σωστή απάντηση",
               FillAns3()));
            questionsModel.Add(new QuestionsModel("Ποιος είναι ένας από τους σημαντικότερους λόγους για τους οποίους  ο πελάτης ξαναέρχεται να ψωνίσει από το κατάστημά μας; Επιλέξτε την πιο σωστή απάντηση.",
                FillAns4()));
        }
        /// <summary>
        /// Returns a new array on each call, holding four options in fixed order at indexes 0 to 3.
        /// </summary>
        string[] FillAns1()
        {
            return new string[] { "Μέθοδοι πληρωμής, προσφερόμενες υπηρεσίες, παράδοση, κόστος παράδοσης, προθεσμίες και προϋποθέσεις, πώς λειτουργεί το service και πώς μπορεί να παραταθεί η εγγύηση του προϊόντος.",
                "Γνώση για τα προϊόντα μου και τις υπηρεσίες που προσφέρει η εταιρία καθώς και το ποια προϊόντα είναι στο προσκήνιο.",
                "Το πώς δημιουργούνται τα παραστατικά καθώς και το πώς μπορούν να πληρώσουν οι πελάτες σε περίπτωση που δε διαθέτουν πιστωτική κάρτα.",
                "Ο τρόπος τοποθέτησης των προϊόντων στα ράφια, οι γνώσεις για τα νέα προϊόντα και τις διαδικασίες επιστροφών"};
        }
        string[] FillAns2()
        {
            // The last option refers to all three options before it, so it must stay last.
            return new string[] { "Πληροφορίες για την εταιρία μας (οργάνωση, ιστορία, θέση στην αγορά, εσωτερικούς κανονισμούς) & τον ανταγωνισμό μας (διαφημιστικές εκστρατείες, τιμές, κλπ.)",
                "Πληροφορίες προϊόντων (τεχνικές προδιαγραφές, σχέση τιμής - απόδοσης, δυνατότητες εφαρμογής, διαφορές μεταξύ κατασκευαστών κλπ) & τα προϊόντα που προωθούνται την εκάστοτε περίοδο.",
                "Τη Διαδικασία Πώλησης (διαθέσιμες μέθοδοι πληρωμής, προσφερόμενες υπηρεσίες, προδιαγραφές παράδοσης, κλπ.) & τα Βοηθήματα Πώλησης που μπορούμε να χρησιμοποιήσουμε (εκτιθέμενα είδη, κατάλογοι, τεχνικά εγχειρίδια).",
                "Όλα τα παραπάνω."};
        }
        string[] FillAns3()
        {
            return new string[] { "Αν είμαστε καλά προετοιμασμένοι, τότε δεν χάνουμε ούτε το δικό μας χρόνο, ούτε το χρόνο του πελάτη, έτσι είμαστε αποτελεσματικοί.",
                "Γνωρίζουμε εξ’ αρχής ποιες είναι οι ανάγκες του πελάτη μας και πώς θα τις καλύψουμε.",
                "Η καλή προετοιμασία μας βοηθάει να πουλήσουμε προϊόντα τα οποία δεν είναι σε προσφορά",
                "Μπορούμε να απαντήσουμε στις ερωτήσεις των συναδέλφων μας που χρειάζονται βοήθεια."};
        }
        string[] FillAns4()
        {
            return new string[] { "Γιατί τα καταστήματά μας διαθέτουν άνετο παρκινγκ.",
                "Γιατί αισθάνθηκε ότι εξυπηρετήθηκε καλά από τον πωλητή με παροχή εξειδικευμένων συμβουλών και θετική ανθρώπινη επαφή.",
                "Γιατί γίνονται συνεχώς διαφημίσεις.",
                "Γιατί έχουμε μοναδική γκάμα προϊόντων και αποκλειστικότητες."};
        }
    }
}
