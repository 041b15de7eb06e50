-- Tables of the settlement rules; run on every start, creating only what is missing.
CREATE TABLE IF NOT EXISTS banks (
  id serial PRIMARY KEY, name text NOT NULL, shortname text, code text NOT NULL,
  createdatutc timestamp NOT NULL, updatedatutc timestamp);

CREATE TABLE IF NOT EXISTS accountdetails (
  id bigserial PRIMARY KEY, accountname text NOT NULL, accountnumber text NOT NULL,
  banksid integer NOT NULL REFERENCES banks(id),
  createdatutc timestamp NOT NULL, updatedatutc timestamp);

CREATE TABLE IF NOT EXISTS bank3dclient (
  id serial PRIMARY KEY, name text NOT NULL, clientid bigint NOT NULL, clientsecret text NOT NULL,
  corporateid bigint NOT NULL, paymenttype text,
  createdatutc timestamp NOT NULL, updatedatutc timestamp);

CREATE TABLE IF NOT EXISTS client (
  id serial PRIMARY KEY, name text NOT NULL, code text NOT NULL, secretkey text NOT NULL,
  createdatutc timestamp NOT NULL, updatedatutc timestamp);

CREATE TABLE IF NOT EXISTS participants (
  id bigserial PRIMARY KEY, name text NOT NULL, description text,
  accountdetailsid bigint NOT NULL REFERENCES accountdetails(id),
  createdatutc timestamp NOT NULL, updatedatutc timestamp);

CREATE TABLE IF NOT EXISTS ruledetails (
  id bigserial PRIMARY KEY, rulename text, rulecode text, description text,
  accountdetailsid bigint REFERENCES accountdetails(id),
  settlementmodeid integer NOT NULL, settlementsharetypeid integer NOT NULL, settlementtimeid integer NOT NULL,
  clientid integer REFERENCES client(id), settlementtimecronexpression text,
  bank3dclientid integer REFERENCES bank3dclient(id), flatsharededuction numeric(18,4) NOT NULL,
  createdatutc timestamp NOT NULL, updatedatutc timestamp);

CREATE TABLE IF NOT EXISTS ruleparties (
  id bigserial PRIMARY KEY, ruledetailsid bigint NOT NULL REFERENCES ruledetails(id),
  percentageshare numeric(18,4) NOT NULL, flatshare numeric(18,4) NOT NULL,
  participantsid bigint NOT NULL REFERENCES participants(id),
  ispresettled boolean NOT NULL, isactive boolean NOT NULL,
  createdatutc timestamp NOT NULL, updatedatutc timestamp);

CREATE TABLE IF NOT EXISTS settlementlog (
  id bigserial PRIMARY KEY, clientcode text, clientrequest text, computeresponse text, merchantref text,
  providerrequest text, requerystatusid integer NOT NULL, providerresponse text,
  createdatutc timestamp NOT NULL, updatedatutc timestamp);

CREATE TABLE IF NOT EXISTS settlementtransactionlog (
  id bigserial PRIMARY KEY, clientid integer REFERENCES client(id), batchref text, itemref text, merchantref text,
  rulecode text, statuscode text, statusdescription text, rulepartiesid bigint REFERENCES ruleparties(id),
  bank3dpaymentid bigint NOT NULL, paymentstatusid integer NOT NULL, settlementamount numeric(18,4) NOT NULL,
  ispresettled boolean NOT NULL, settlementlogid bigint REFERENCES settlementlog(id),
  createdatutc timestamp NOT NULL, updatedatutc timestamp);

-- The banks an account can be held at (banks have no screen of their own).
INSERT INTO banks (name, shortname, code, createdatutc)
SELECT v.name, v.shortname, v.code, now() FROM (VALUES
  ('Access Bank', 'ACCESS', '044'),
  ('Ecobank Nigeria', 'ECOBANK', '050'),
  ('Fidelity Bank', 'FIDELITY', '070'),
  ('First Bank of Nigeria', 'FBN', '011'),
  ('First City Monument Bank', 'FCMB', '214'),
  ('Guaranty Trust Bank', 'GTB', '058'),
  ('Stanbic IBTC Bank', 'STANBIC', '221'),
  ('Sterling Bank', 'STERLING', '232'),
  ('Union Bank of Nigeria', 'UNION', '032'),
  ('United Bank for Africa', 'UBA', '033'),
  ('Wema Bank', 'WEMA', '035'),
  ('Zenith Bank', 'ZENITH', '057')
) AS v(name, shortname, code)
WHERE NOT EXISTS (SELECT 1 FROM banks);
