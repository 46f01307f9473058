/*
 * The wizard: Welcome (what to prepare) -> Lync (topology, registrar pool, admin group, pool
 * certificate) -> Office 365 (administrator, domains) -> Prepare (each step's script off the UI
 * thread, shown with its result) -> Finish. Lync pages are skipped for Office 365 only, the
 * Office 365 page for Lync only. Files are written to the program's folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using CMPrepare.Classes;
using CMPrepare.Properties;
using Serialize;

namespace CMPrepare
{
    public partial class FormCMPrepare : Form
    {
        /// <summary>
        /// The trusted application's id; ScriptProvider appends 51817, so it is created as cm51817.
        /// </summary>
        private const string ApplicationId = "cm";
        private const string LyncAdminGroup = "RTCUniversalServerAdmins";

        /// <summary>
        /// Shared by every script run; calls reach it from Task.Run workers and from the UI thread,
        /// and only one awaited step runs at a time.
        /// </summary>
        private readonly PSManager _psManager = new PSManager();
        private readonly string _folder = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Filled by LoadLync with one line per pool, and written to TopologyLog.txt by the
        /// "Topology log" step.
        /// </summary>
        private readonly List<string> _topologyLog = new List<string>();
        private readonly List<string> _errors = new List<string>();
        /// <summary>
        /// Collects the text output of every script run through Run. Workers append to it under its
        /// own lock, and RunStep copies it to textBoxOutput.
        /// </summary>
        private readonly StringBuilder _output = new StringBuilder();
        /// <summary>
        /// The index order is the wizard order used by ShowPage and by Next and Back. Prepare must
        /// come directly before Finish, because Prepare() ends by showing _page + 1.
        /// </summary>
        private readonly Panel[] _pages;
        private int _page;
        private bool _lyncLoaded;
        /// <summary>
        /// True while async work runs. UpdateButtons then disables Back, Next and Request
        /// certificate, so no second load or run can start.
        /// </summary>
        private bool _busy;
        /// <summary>
        /// The FriendlyName of the first certificate FindCertificate returns, or null when there is
        /// none. It is passed to the configuration file.
        /// </summary>
        private string _certificateName;
        private ListDomain _domains;

        public FormCMPrepare()
        {
            InitializeComponent();
            // These keys must match the ImageKey strings that RunStep sets.
            imageListSteps.Images.Add("loading3", Resources.loading3);
            imageListSteps.Images.Add("Success", Resources.Success);
            imageListSteps.Images.Add("Fail", Resources.Fail);
            _pages = new[] { panelWelcome, panelLync, panelOffice365, panelPrepare, panelFinish };
            ShowPage(0);
        }

        private ContactsManagerType CmType
        {
            get
            {
                // When neither the Online nor the Both button is checked, the result falls back to
                // OnPrimeOnly.
                return radioButtonOnline.Checked ? ContactsManagerType.OnlineOnly
                     : radioButtonBoth.Checked ? ContactsManagerType.OnPrimAndOnline : ContactsManagerType.OnPrimeOnly;
            }
        }

        private bool IsPageUsed(Panel page)
        {
            // The Lync page is skipped for OnlineOnly, and the Office 365 page for OnPrimeOnly.
            // The Welcome, Prepare and Finish pages are always used, which keeps the Next and Back
            // loops in range.
            return (page != panelLync || CmType != ContactsManagerType.OnlineOnly) &&
                   (page != panelOffice365 || CmType != ContactsManagerType.OnPrimeOnly);
        }

        private void ShowPage(int page)
        {
            _page = page;
            for (var i = 0; i < _pages.Length; i++) _pages[i].Visible = i == page;
            // The welcome panel starts at 0,0 and fills the header area, so the header shows only
            // on later pages.
            pictureBoxHeader.Visible = page > 0;
            UpdateButtons(this, EventArgs.Empty);
            // The Lync data is read on the first visit. It is read again on later visits only if
            // the topology could not be read, since LoadLync sets _lyncLoaded from that result.
            if (_pages[page] == panelLync && !_lyncLoaded) LoadLync();
            if (_pages[page] == panelPrepare) Prepare();
        }

        private void UpdateButtons(object sender, EventArgs e)
        {
            var page = _pages[_page];
            buttonBack.Enabled = !_busy && _page > 0 && page != panelPrepare && page != panelFinish;
            // Next needs a selected registrar on the Lync page and a successful domain load on the
            // Office 365 page. On the Prepare page it stays disabled until Prepare moves on by
            // itself.
            buttonNext.Enabled = !_busy && page != panelPrepare && (page != panelLync || comboBoxRegistrar.SelectedItem != null) &&
                                 (page != panelOffice365 || (_domains != null && _domains.IsSuccess));
            // The label reads "Prepare" when the next used page is the Prepare page. That is from
            // the Office 365 page, or from the Lync page when the Office 365 page is skipped.
            buttonNext.Text = page == panelFinish ? "Finish" : page == panelPrepare || page == panelOffice365 || page == panelLync && CmType == ContactsManagerType.OnPrimeOnly ? "Prepare" : "Next >";
            buttonRequestCertificate.Enabled = !_busy;
        }

        private void SetBusy(bool busy)
        {
            _busy = busy;
            UseWaitCursor = busy;
            UpdateButtons(this, EventArgs.Empty);
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            if (_pages[_page] == panelFinish) { Close(); return; }
            // Moves forward past unused pages. For example, OnPrimeOnly on the Lync page (1) tries
            // 2, which is unused, and lands on 3.
            var next = _page + 1;
            while (!IsPageUsed(_pages[next])) next++;
            ShowPage(next);
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            var previous = _page - 1;
            while (!IsPageUsed(_pages[previous])) previous--;
            ShowPage(previous);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private ResultSummary Run(string script)
        {
            var result = _psManager.RunScript(script);
            // Run is called from worker threads, so appends to the shared buffer are locked.
            lock (_output) _output.Append(_psManager.ConvertCollectionToString(result.Result));
            return result;
        }

        private static string Value(System.Management.Automation.PSObject item, string name)
        {
            var property = item.Properties[name];
            // Array values are joined with ", ". For example, two machines a and b give "a, b". A
            // missing or null property gives an empty string.
            return property == null || property.Value == null ? string.Empty
                 : property.Value is object[] ? string.Join(", ", (object[])property.Value) : property.Value.ToString();
        }

        private static PoolVersion ToPoolVersion(string version)
        {
            return version.Contains("2013") ? PoolVersion.Lync2013 : version.Contains("2010") ? PoolVersion.Lync2010 : PoolVersion.Ocs;
        }

        private async void LoadLync()
        {
            SetBusy(true);
            var topology = await Task.Run(() => Run(ScriptProvider.GetTopologyScript()));
            listViewPools.Items.Clear();
            _topologyLog.Clear();
            // Each pool is paired with its raw version text as the group name and a PoolVersion
            // found by searching that text.
            var pools = topology.Result.Select(p => new { Pool = p, Version = new PoolWithVersion { GroupName = Value(p, "version"), PoolVersion = ToPoolVersion(Value(p, "version")) } }).ToList();
            foreach (var group in pools.GroupBy(p => p.Version.GroupName))
            {
                var listGroup = listViewPools.Groups.Add(group.Key, group.Key);
                foreach (var pool in group)
                {
                    var fields = new[] { "PoolName", "type", "version", "Machines" }.Select(n => Value(pool.Pool, n)).ToArray();
                    listViewPools.Items.Add(new ListViewItem(fields, listGroup));
                    // The commas that Value put between machine names are removed here, so "a, b"
                    // becomes "a b".
                    _topologyLog.Add("Pool: " + fields[0] + " Type: " + fields[1] + " Version: " + fields[2] + " SIP domain: " +
                                     Value(pool.Pool, "SipDomainDefault") + " Machines: " + fields[3].Replace(",", string.Empty));
                }
            }
            // The SIP domain comes from the first pool. With no pools, FirstOrDefault gives null
            // and the label ends after the colon.
            labelSipDomain.Text = topology.IsSuccess
                ? "Default SIP domain: " + pools.Select(p => Value(p.Pool, "SipDomainDefault")).FirstOrDefault()
                : "The topology could not be read: " + topology.ErrorMessage;

            // Max picks the PoolVersion with the highest underlying value. Its name is then parsed
            // as a LyncVersion, so both enums must share that member name. With no pools, Ocs is
            // used.
            var lyncVersion = pools.Count == 0 ? LyncVersion.Ocs
                : (LyncVersion)Enum.Parse(typeof(LyncVersion), pools.Max(p => p.Version.PoolVersion).ToString());
            // The module matching the newest pool version is imported before the pool and
            // certificate scripts run.
            _psManager.ImportModule(lyncVersion == LyncVersion.Lync2013 ? ScriptProvider.GetLyncModule2013Command()
                                  : lyncVersion == LyncVersion.Lync2010 ? ScriptProvider.GetLyncModule2010Command() : ScriptProvider.GetLyncModuleCommand());

            var registrars = await Task.Run(() => Run(ScriptProvider.GetPoolsCommand()));
            comboBoxRegistrar.Items.Clear();
            comboBoxRegistrar.Items.AddRange(registrars.Result.Select(r => (object)Value(r, "PoolFqdn")).ToArray());
            // Selecting an item raises SelectedIndexChanged, which calls UpdateButtons and can
            // enable Next.
            if (comboBoxRegistrar.Items.Count > 0) comboBoxRegistrar.SelectedIndex = 0;

            var admins = await Task.Run(() => _psManager.GetUsersInGroup(Environment.UserDomainName, LyncAdminGroup).ToList());
            // The current user counts as an admin when a member name starts with the user name
            // followed by "@". Case is ignored and null entries are skipped.
            var isAdmin = admins.Any(u => u != null && u.StartsWith(Environment.UserName + "@", StringComparison.OrdinalIgnoreCase));
            labelAdminWarning.Text = isAdmin ? string.Empty
                : "Warning: " + Environment.UserName + " is not a member of " + LyncAdminGroup + " in " + Environment.UserDomainName + ".";

            await FindCertificate();
            // Set only on success, so a failed read is retried when the page is shown again.
            _lyncLoaded = topology.IsSuccess;
            SetBusy(false);
        }

        private async Task FindCertificate()
        {
            var certificates = await Task.Run(() => Run(ScriptProvider.GetCertificates()));
            _certificateName = certificates.Result.Select(c => Value(c, "FriendlyName")).FirstOrDefault();
            var found = _certificateName != null;
            // The authority picker and request button appear only when no pool certificate exists.
            comboBoxAuthority.Visible = buttonRequestCertificate.Visible = !found;
            if (found)
            {
                labelCertificate.Text = "Pool certificate: " + _certificateName;
                return;
            }
            var authorities = await Task.Run(() => Run(ScriptProvider.GetCertificateAuthorities()));
            comboBoxAuthority.Items.Clear();
            comboBoxAuthority.Items.AddRange(authorities.Result.Select(a => (object)a.ToString()).ToArray());
            if (comboBoxAuthority.Items.Count > 0) comboBoxAuthority.SelectedIndex = 0;
            labelCertificate.Text = "No pool certificate was found. Choose a certificate authority to request one from.";
        }

        private async void buttonRequestCertificate_Click(object sender, EventArgs e)
        {
            var authority = (string)comboBoxAuthority.SelectedItem;
            if (authority == null) return;
            SetBusy(true);
            var request = await Task.Run(() => Run(ScriptProvider.RequestCertificate(authority)));
            var answer = _psManager.ConvertCollectionToString(request.Result).Trim();
            // A script answer of "True" means a certificate was issued, so the search runs again
            // to pick up its name. Any other answer except "False" is shown as status text with
            // trailing commas removed. "False" or a failed script shows the error message.
            if (request.IsSuccess && answer == "True")
                await FindCertificate();
            else
                labelCertificate.Text = request.IsSuccess && answer != "False"
                    ? "The certificate request to " + authority + " " + answer.TrimEnd(',') + "."
                    : "The certificate request to " + authority + " failed. " + request.ErrorMessage;
            SetBusy(false);
        }

        private void buttonLoadDomains_Click(object sender, EventArgs e)
        {
            SetBusy(true);
            // Runs on the UI thread. SetBusy(false) afterwards refreshes Next, which depends on
            // _domains.IsSuccess.
            _domains = Office365.GetDomains(textBoxUserName.Text, textBoxPassword.Text);
            listBoxDomains.Items.Clear();
            listBoxDomains.Items.AddRange(_domains.ListOnlineDomains.Select(d => (object)d.DomainName).ToArray());
            SetBusy(false);
        }

        /// <summary>Runs one step off the UI thread; the step returns null when it succeeded, else the error text.</summary>
        private async Task<bool> RunStep(string name, Func<string> step)
        {
            var item = listViewSteps.Items.Add(name, "loading3");
            string error;
            // An exception from the step is turned into its message, so one failing step never
            // stops the steps after it.
            try { error = await Task.Run(step); }
            catch (Exception exception) { error = exception.Message; }
            item.ImageKey = error == null ? "Success" : "Fail";
            item.SubItems.Add(error ?? "Done");
            // The output buffer is copied under the same lock the workers use.
            lock (_output) textBoxOutput.Text = _output.ToString();
            if (error != null) _errors.Add(name + ": " + error);
            return error == null;
        }

        private static string ErrorOf(ResultSummary result)
        {
            // A failed result with no message still gives non-null text, so RunStep always marks
            // it as failed.
            return result.IsSuccess ? null : result.ErrorMessage ?? "The script failed.";
        }

        private async void Prepare()
        {
            SetBusy(true);
            listViewSteps.Items.Clear();
            _errors.Clear();
            var registrar = (string)comboBoxRegistrar.SelectedItem;
            var cmType = CmType;
            string gruu = null, applicationIdentity = null, poolIdentity = null, computerFqdn = null;
            if (cmType != ContactsManagerType.OnlineOnly)
            {
                // Steps run one after another because each is awaited. Later steps read gruu,
                // applicationIdentity, poolIdentity and computerFqdn, which earlier step lambdas
                // assign.
                var lyncOk = await RunStep("Trusted application pool", () =>
                {
                    // If any trusted application computer already exists, creation is skipped.
                    // Otherwise the create script's output must contain "True".
                    if (Run(ScriptProvider.GetCsTrustedApplicationComputerCommand()).Result.Count > 0) return null;
                    var created = Run(ScriptProvider.CreateCsTrustedApplicationPoolCommand(registrar));
                    return ErrorOf(created) ?? (_psManager.ConvertCollectionToString(created.Result).Contains("True") ? null : "The trusted application pool was not created.");
                });
                // &= does not short-circuit, so every Lync step runs even after a failure. lyncOk
                // records whether all of them succeeded.
                lyncOk &= await RunStep("Trusted application", () =>
                {
                    var application = Run(ScriptProvider.GetCsTrustedApplicationCommand(ApplicationId));
                    // Looks up the application and creates it only when none is found. The
                    // identifiers come from the first result.
                    if (application.Result.Count == 0) application = Run(ScriptProvider.CreateCsTrustedApplication(ApplicationId));
                    if (application.Result.Count == 0) return ErrorOf(application) ?? "The trusted application was not created.";
                    gruu = Value(application.Result[0], "ServiceGruu");
                    applicationIdentity = Value(application.Result[0], "Identity");
                    poolIdentity = Value(application.Result[0], "TrustedApplicationPoolFqdn");
                    return null;
                });
                lyncOk &= await RunStep("Configuration file", () =>
                {
                    computerFqdn = _psManager.ConvertCollectionToString(Run(ScriptProvider.GetComputerFqdn()).Result).Trim();
                    return ErrorOf(Run(ScriptProvider.SaveConfigurationFileCommand(computerFqdn, gruu, _certificateName, registrar,
                        applicationIdentity, poolIdentity, Path.Combine(_folder, "CMConfiguration.config"))));
                });
                // Because ErrorOf returns null on success, ?? runs each save only if the one
                // before it succeeded. The first error is the one reported.
                lyncOk &= await RunStep("Pools and front ends", () =>
                    ErrorOf(Run(ScriptProvider.SavePoolsCommand(Path.Combine(_folder, "Pools.txt")))) ??
                    ErrorOf(Run(ScriptProvider.SaveFrontEndsDataCommand(Path.Combine(_folder, "FrontEndsData.txt")))) ??
                    ErrorOf(Run(ScriptProvider.SaveFrontEndsMachineCommand(registrar, Path.Combine(_folder, "FrontEndsMachine.txt")))));
                lyncOk &= await RunStep("Topology log", () => ErrorOf(Run(ScriptProvider.SaveTopologyLogCommand(_topologyLog, Path.Combine(_folder, "TopologyLog.txt")))));
                // The success flag is written only when all five Lync steps succeeded.
                if (lyncOk) await RunStep("Success flag", () => ErrorOf(Run(ScriptProvider.SetSuccessRegistry())));
            }
            if (cmType != ContactsManagerType.OnPrimeOnly)
            {
                await RunStep("Office 365 domains", () =>
                {
                    string error;
                    // _domains is set here because Next on the Office 365 page needs a successful
                    // load. The selected type is stored with the domains before they are
                    // serialized.
                    _domains.CmType = cmType;
                    return Serialize.Serialize.SerializeObjectToXml(Path.Combine(_folder, "OnlineDomains.xml"), _domains, out error) ? null : error;
                });
            }
            // Runs for every type, writing whether the server is online only.
            await RunStep("Online only flag", () => ErrorOf(Run(ScriptProvider.SetIsOnlineOnlyRegistry(cmType == ContactsManagerType.OnlineOnly))));
            pictureBoxFinish.Image = _errors.Count == 0 ? Resources.Success : Resources.Fail;
            labelFinish.Text = _errors.Count == 0 ? "The CM server is prepared." : "Some steps failed:";
            textBoxErrors.Text = string.Join(Environment.NewLine, _errors);
            SetBusy(false);
            // Moves from the Prepare page to the Finish page that follows it in _pages.
            ShowPage(_page + 1);
        }
    }
}
