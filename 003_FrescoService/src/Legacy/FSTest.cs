/*
 * Holds one test of a fixture and its latest outcome and run time. The fixture creates each FSTest
 * with an id, category, name, boolean test function and type. Execute runs the function and
 * records Passed, Failed or Exception, and Manual stores a result supplied from outside. Reset
 * returns the test to None, which FSTestFixture counts as not yet tested.
 */
using System;
using System.IO.Ports;
using System.Diagnostics;


using System.Management;


namespace FrescoService.Legacy
{
    #region Test Events
    public class TestStateEventArgs : EventArgs
    {
    }
    #endregion



    #region FSTest Object
    public class FSTest
    {
        private uint _id;
        private string _category;
        private string _name;
        private FSTestResult _result;
        private FSTestFunction _function;
        private FSTestType _type;
        private long _duration;
        private FSTestFixture _fixture;

        public FSTest(FSTestFixture fixture, uint id, string category, string name, FSTestFunction function, FSTestType type)
        {
            _fixture = fixture;
            _id = id;
            _category = category;
            _name = name;
            _function = function;
            _type = type;
            _result = FSTestResult.None;
            _duration = 0;
        }

        public FSTestType TestType
        {
            get { return _type; }
        }

        public FSTestFixture Fixture
        {
            get { return _fixture; }
        }

        public void Reset()
        {
            _result = FSTestResult.None;
            _duration = 0;
        }

        public uint Id
        {
            get { return _id; }
        }

        public string Category
        {
            get { return _category; }
        }

        public string Name
        {
            get { return _name; }
        }

        public FSTestResult Result
        {
            get { return _result; }
        }

        public long Duration
        {
            get { return _duration; }
        }

        /// <summary>
        /// Times the whole call, so Duration in milliseconds also covers a run that ends in an
        /// exception; a missing function leaves the result at None rather than counting as a
        /// failure.
        /// </summary>
        public FSTestResult Execute()
        {
            Stopwatch sw = new Stopwatch();

            sw.Start();

            try
            {
                if (_function == null)
                {
                    _result = FSTestResult.None;
                }
                else if (_function())
                {
                    _result = FSTestResult.Passed;
                }
                else
                {
                    _result = FSTestResult.Failed;
                }
            }
            catch (Exception)
            {
                _result = FSTestResult.Exception;
            }
            sw.Stop();
            _duration = sw.ElapsedMilliseconds;
            return _result;
        }

        // Manual result
        public FSTestResult Manual(FSTestResult result)
        {
            // Stores the given outcome without running the function and sets Duration to 0, since
            // nothing was timed.
            _result = result;
            _duration = 0;

            return _result;
        }

    }


    #endregion
}
