/*
 * Base for hardware test fixtures. A subclass registers tests with InitTest, default settings with
 * InitSetting and its name with InitFixture, which loads matching settings from fixtures.xml.
 * Settings are string key/value pairs, read through typed Get overloads and changed through Set or
 * the indexer; tests are kept by name and also by a 1-based id. Every execution path wraps the run
 * in the subclass's Startup and Shutdown, Result and Tested summarise the stored outcomes, and
 * Reset reloads the file and clears each test result.
 */
using System;
using System.IO.Ports;

using System.Collections.Generic;

using System.Management;
using System.Xml;

using System.Linq;


namespace FrescoService.Legacy
{
    #region Test Fixture Events
    public class FSTestFixtureEvent : EventArgs
    {
        public FSTestFixtureEvent()
        {
        }
    }
    /// <summary>
    /// Event data for SettingsChanged; it carries the setting object itself, so handlers see its
    /// current Value.
    /// </summary>
    public class FSTestSettingEvent : EventArgs
    {
        private FSTestSetting _setting;

        public FSTestSettingEvent(FSTestSetting setting)
        {
            _setting = setting;
        }

        public FSTestSetting Setting
        {
            get { return _setting; }
        }
    }
    #endregion

    /// --------------------------------------------------------------
    /// Test Fixture Class
    /// --------------------------------------------------------------

    public abstract class FSTestFixture
    {
        /// <summary>
        /// Tests keyed by name; names must be unique because InitTest adds them with
        /// Dictionary.Add.
        /// </summary>
        private Dictionary<string, FSTest> _tests;
        /// <summary>
        /// Maps each test's 1-based id back to its name so that id-based calls can find the test in
        /// _tests.
        /// </summary>
        private Dictionary<uint, string> _testsindex;
        private Dictionary<string, FSTestSetting> _testsettings;
        /// <summary>
        /// Startup runs before each test and Shutdown after it, in every execute and manual path of
        /// this class.
        /// </summary>
        protected abstract void Startup();
        protected abstract void Shutdown();

        public event EventHandler<FSTestSettingEvent> SettingsChanged;
        /// <summary>
        /// Raised only by the id-based ExecuteTest and ManualTest, with Executing before the run
        /// and Completed after it.
        /// </summary>
        public event TestStateEventHandler TestStateEvent;

        #region Fixture Events
        public event EventHandler<FSTestFixtureEvent> FixtureReset;
        #endregion

        /// <summary>
        /// Looks up a setting by name; an unknown name throws KeyNotFoundException from the
        /// dictionary, and assigning through here raises no SettingsChanged, unlike Set.
        /// </summary>
        public string this[string settingname]
        {
            get { return _testsettings[settingname].Value; }
            set { _testsettings[settingname].Value = value; }
        }

        public FSTestSetting[] Settings
        {
            get { return System.Linq.Enumerable.ToArray(_testsettings.Values); }
        }

        /// <summary>
        /// Stays "Fixture" until InitFixture is called, and selects which fixture element LoadXml
        /// reads.
        /// </summary>
        private string _name = "Fixture";
        public FSTestFixture()
        {
            _tests = new Dictionary<string, FSTest>();
            _testsindex = new Dictionary<uint, string>();
            _testsettings = new Dictionary<string, FSTestSetting>();
            _tests.Clear();
            _testsindex.Clear();
            _testsettings.Clear();
        }

        public string Name { get { return _name; } }

        /// <summary>
        /// Returns None while any test has not run or is Ignored, Failed when every test ran and at
        /// least one failed or threw, and Passed otherwise. Example: results Passed, Failed and
        /// None give tested 2 against testable 3, so None; once the third test passes the result
        /// becomes Failed. A fixture with no tests reports Passed.
        /// </summary>
        public FSTestResult Result
        {
            get
            {
                int tested = 0;
                int testable = 0;
                int fails = 0;

                testable = _tests.Count;

                foreach (FSTest t in _tests.Values)
                {
                    switch (t.Result)
                    {
                        case FSTestResult.Failed:
                        case FSTestResult.Exception:
                            tested++;
                            fails++;
                            break;
                        case FSTestResult.Passed:
                            tested++;
                            break;
                        case FSTestResult.None:
                        case FSTestResult.Ignored:
                            break;
                    }
                }
                if (tested != testable)
                {
                    return FSTestResult.None;
                }
                if (tested == testable && fails > 0)
                {
                    return FSTestResult.Failed;
                }
                return FSTestResult.Passed;
            }
        }

        public int Progress
        {
            get { throw new Exception("Not yet implemented"); }
        }

        /// <summary>
        /// Counts tests whose result is Passed, Failed or Exception, leaving out None and Ignored,
        /// the same rule Result uses for its tested count.
        /// </summary>
        public int Tested
        {
            get
            {
                int tested = 0;

                foreach (FSTest t in _tests.Values)
                {
                    switch (t.Result)
                    {
                        case FSTestResult.Failed:
                        case FSTestResult.Exception:
                            tested += 1;
                            break;
                        case FSTestResult.Passed:
                            tested += 1;
                            break;
                        case FSTestResult.None:
                        case FSTestResult.Ignored:
                            break;
                    }
                }
                return tested;
            }
        }

        public int Count
        {
            get { return _tests.Count; }
        }

        /// <summary>
        /// Reads each setting element under the fixture element named _name. An element needs both
        /// name and value attributes; type defaults to String and comment to empty. A name already
        /// present only has its Value replaced, keeping its default and type, and a new name is
        /// added with no default. Any load or parse error is swallowed, so a missing file leaves
        /// the settings unchanged.
        /// </summary>
        private void LoadXml(string filename)
        {
            try
            {
                XmlDocument x = new XmlDocument();
                // With no resolver, the loader fetches no external entities or DTDs referenced by
                // the file.
                x.XmlResolver = null;
                x.Load(filename);
                
                XmlNodeList nl = x.SelectNodes("/fixtures/fixture[@name='" + _name + "']/settings/setting");
                if (nl == null)
                {
                    return;
                }

                foreach (XmlNode node in nl)
                {
                    string name = "";
                    string type = "String";
                    string value = "";
                    string comment = "";
                    
                    if (node.Attributes["name"] != null && node.Attributes["value"] != null)
                    {
                        if (node.Attributes["comment"] != null)
                        {
                            comment = node.Attributes["comment"].Value;
                        }

                        if (node.Attributes["type"] != null)
                        {
                            type = node.Attributes["type"].Value;
                        }
                        name = node.Attributes["name"].Value;
                        value = node.Attributes["value"].Value;

                        if (_testsettings.ContainsKey(name))
                        {
                            _testsettings[name].Value = value;
                        }
                        else
                        {
                            _testsettings.Add(name, new FSTestSetting(name, type, value, null,comment));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
       }

        /// <summary>
        /// Reloads settings before clearing results, so values edited in the file take effect on
        /// reset; values set in code are replaced only for names the file contains.
        /// </summary>
        public void Reset()
        {
            LoadXml("fixtures.xml");

            foreach (FSTest test in _tests.Values)
            {
                test.Reset();
            }
            if (FixtureReset != null)
            {
                FixtureReset(this, new FSTestFixtureEvent());
            }
        }

        public string[] TestGroups
        {
            get
            {
                List<string> groups = new List<string>();
                return groups.ToArray();
            }
        }

        /// <summary>
        /// Distinct categories of the registered tests, each listed once, in the order the test
        /// dictionary yields them.
        /// </summary>
        public string[] TestCategories
        {
            get
            {
                List<string> cats = new List<string>();

                foreach (KeyValuePair<string, FSTest> kvp in _tests)
                {
                    if (!cats.Contains(kvp.Value.Category))
                    {
                        cats.Add(kvp.Value.Category);
                    }
                }

                return cats.ToArray();
            }
        }

        public FSTest[] Tests
        {
            get { return System.Linq.Enumerable.ToArray(_tests.Values); }
        }


        /// <summary>
        /// Parses the setting as hexadecimal when it starts with 0x or 0X and as decimal otherwise;
        /// "0x1F" and "31" both give 31. An unknown key returns false and leaves value untouched,
        /// and text that does not parse or does not fit throws from Convert.
        /// </summary>
        public bool Get(string key, ref uint value)
        {
            string temp = "";
            if (!Exist(key))
            {
                return false;
            }
            temp = _testsettings[key].Value;
            if (temp.StartsWith("0X", StringComparison.InvariantCultureIgnoreCase))
            {
                value = Convert.ToUInt32(temp, 16);
            }
            else
            {
                value = Convert.ToUInt32(temp, 10);
            }
            return true;
        }

        /// <summary>
        /// Same parsing as the uint overload but into a byte, so "0x100" or "256" throws
        /// OverflowException.
        /// </summary>
        public bool Get(string key, ref byte value)
        {
            string temp = "";
            if (!Exist(key))
            {
                return false;
            }
            temp = _testsettings[key].Value;
            if (temp.StartsWith("0X", StringComparison.InvariantCultureIgnoreCase))
            {
                value = Convert.ToByte(temp, 16);
            }
            else
            {
                value = Convert.ToByte(temp, 10);
            }
            return true;
        }

        /// <summary>
        /// Same parsing into a ushort; values above 65535 throw OverflowException.
        /// </summary>
        public bool Get(string key, ref ushort value)
        {
            string temp = "";
            if (!Exist(key))
            {
                return false;
            }
            temp = _testsettings[key].Value;
            if (temp.StartsWith("0X", StringComparison.InvariantCultureIgnoreCase))
            {
                value = Convert.ToUInt16(temp, 16);
            }
            else
            {
                value = Convert.ToUInt16(temp, 10);
            }
            return true;
        }

        public bool Get(string key, ref string[] value)
        {
            return true;
        }

        /// <summary>
        /// Returns the raw string, which is the default while no explicit value is set; an unknown
        /// key returns false.
        /// </summary>
        public bool Get(string key, ref string value)
        {
            string temp = "";
            
            if (!Exist(key))
            {
                return false;
            }
            temp = _testsettings[key].Value;
            value = temp;
            return true;
        }

        /// <summary>
        /// Only changes settings that already exist, so an unknown key returns false and is not
        /// added; on success SettingsChanged carries the updated setting.
        /// </summary>
        public bool Set(string key, string value)
        {
            string temp = "";
            temp = value;
            if (!Exist(key))
            {
                return false;
            }
            _testsettings[key].Value = temp;
            if (SettingsChanged != null)
            {
                SettingsChanged(this, new FSTestSettingEvent(_testsettings[key]));
            }
            return true;
        }

        public bool Exist(string key)
        {
            return _testsettings.ContainsKey(key);
        }

        /// <summary>
        /// Adds the value as the setting's default with no explicit value, and does nothing if the
        /// key exists. If called after InitFixture, a key already loaded from the file keeps its
        /// file value and gets no default; if called before, the file value wins and this default
        /// stays as the fallback.
        /// </summary>
        protected void InitSetting(string key, string value)
        {
            if (!_testsettings.ContainsKey(key))
            {
                _testsettings.Add(key, new FSTestSetting(key, "String", null, value, ""));
            }
        }

        protected void Comment(string text)
        {
            
        }

        /// <summary>
        /// LoadXml selects settings by this name, both here and on every later Reset.
        /// </summary>
        protected void InitFixture(string name)
        {
            _name = name;
            LoadXml("fixtures.xml");
        }

        /// <summary>
        /// The id is the test count plus one, so ids run 1, 2, 3 in registration order; a duplicate
        /// name throws from Dictionary.Add before the id is indexed.
        /// </summary>
        protected void InitTest(string category, string name, FSTestFunction function, FSTestType type)
        {
            uint id = Convert.ToUInt32(_tests.Count + 1);

            _tests.Add(name, new FSTest(this, id, category, name, function, type));
            _testsindex.Add(id, name);
        }

        protected void InitTest(string category, string name, FSTestFunction function)
        {
            uint id = Convert.ToUInt32(_tests.Count + 1);
            _tests.Add(name, new FSTest(this, id, category, name, function, FSTestType.Automatic));
            _testsindex.Add(id, name);
        }

        /// <summary>
        /// Runs every test, each between its own Startup and Shutdown, and writes the test name to
        /// the console; the returned value stays None, so outcomes are read from Result or from
        /// each FSTest.
        /// </summary>
        public FSTestResult ExecuteAll()
        {
            FSTestResult totalresult = FSTestResult.None;

            foreach (FSTest t in _tests.Values)
            {
                Startup();
                Console.WriteLine("Test {0}", t.Name);
                t.Execute();
                Shutdown();
            }

            return totalresult;
        }

        /// <summary>
        /// An unknown name returns None without calling Startup; this path raises no
        /// TestStateEvent, and its return value is None either way.
        /// </summary>
        public FSTestResult ExecuteTest(string testname)
        {
            FSTestResult result = FSTestResult.None;

            if(!_tests.ContainsKey(testname)) 
            {
                return result;
            }
            Startup();
            _tests[testname].Execute();
            Shutdown();

            return result;
        }

        /// <summary>
        /// Resolves the id to a name through _testsindex, then runs that test between Startup and
        /// Shutdown with TestStateEvent around the run; an unknown id returns None without calling
        /// Startup.
        /// </summary>
        public FSTestResult ExecuteTest(uint testid)
        {
            FSTestResult result = FSTestResult.None;

            if (!_testsindex.ContainsKey(testid))
            {
                return result;
            }

            string testname = _testsindex[testid];
            if (!_tests.ContainsKey(testname))
            {
                return result;
            }
            Startup();
            FSTest theTest = _tests[testname];
            if (TestStateEvent != null)
            {
                TestStateEvent(FSTestState.Executing);
            }
            theTest.Execute();
            if (TestStateEvent != null)
            {
                TestStateEvent(FSTestState.Completed);
            }
            Shutdown();

            return result;
        }

        /// <summary>
        /// Runs the test function first, so its side effects and Startup/Shutdown still happen, and
        /// then Manual overwrites the outcome with manualresult and sets Duration to 0.
        /// </summary>
        public FSTestResult ManualTest(uint testid, FSTestResult manualresult)
        {
            FSTestResult result = FSTestResult.None;

            if (!_testsindex.ContainsKey(testid))
            {
                return result;
            }

            string testname = _testsindex[testid];
            if (!_tests.ContainsKey(testname))
            {
                return result;
            }
            Startup();
            FSTest theTest = _tests[testname];
            if (TestStateEvent != null)
            {
                TestStateEvent(FSTestState.Executing);
            }
            theTest.Execute();
            theTest.Manual(manualresult);
            if (TestStateEvent != null)
            {
                TestStateEvent(FSTestState.Completed);
            }
            Shutdown();

            return result;
        }

    
    }

    /// <summary>
    /// A named string setting with an optional explicit value, a default, a type label and a
    /// comment; the type is stored as text and nothing here converts by it.
    /// </summary>
    public class FSTestSetting
    {
        private string _key;
        private string _value;
        private string _defaultvalue;
        private string _comment;
        private string _type;

        public enum DataSet
        {
            Single,
            Incremental,
            Random
        }

        public string Key
        {
            get { return _key; }
        }

        /// <summary>
        /// Falls back to the default while no explicit value is set, and assigning null brings the
        /// default back.
        /// </summary>
        public string Value
        {
            get
            {
                if (_value == null)
                {
                    return _defaultvalue;
                }
                return _value;
            }
            set 
            { 
                _value = value; 
            }
        }

        public string Default
        {
            get { return _defaultvalue; }
        }

        public string Comment
        {
            get { return _comment; }
        }

        public string Type
        {
            get { return _type; }
        }

        public FSTestSetting(string key, string type, string value, string defaultvalue, string comment)
        {
            _key = key;
            _type = type;
            _value = value;
            _defaultvalue = defaultvalue;

            _comment = comment;
        }
    }
}
