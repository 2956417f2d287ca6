namespace App.Reporting {
  internal class PlaceholderOperation {
  } // PlaceholderOperation
} // ns
